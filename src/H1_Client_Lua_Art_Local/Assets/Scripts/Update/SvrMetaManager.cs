/*
 * Keeps server-pushed metadata and loads the static data tables at startup. Init resets the
 * sequence, reads the meta version and subscribes UpdateMeta to the op_new_meta update. UpdateMeta
 * pops that table from BinDatabase, keeps it only when its sequence is newer and parses it as
 * JSON. After login it asks AssetUpdateManager to reload meta when reload_flag is set.
 * LoadStaticFiles reads a fixed chain of static_files assets through Load: protobuf bundles go
 * through LoadStaticDataPB, op_* files become raw tables, and a missing required file returns
 * false.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

public class SvrMetaManager
{
    private static JSONObject m_meta_data;
    private static JSONObject m_server_file_data;
    private static long m_last_seq;
    private static string m_meta_version;


    public static void Init()
    {
        // -1 lets the first update with any non-negative sequence through.
        m_last_seq = -1;
        m_server_file_data = new JSONObject(JSONObject.Type.OBJECT);
        m_meta_data = new JSONObject();
        m_meta_version = ConfigUtil.GetStringField(ConfigType.MetaVersion);
        MsgManager.AddListener(MsgHelper.Action("data", "action_op_new_meta_update"), UpdateMeta);
    }

    public static string MetaVersion
    {
        get
        {
            return m_meta_version;
        }
        set
        {
            m_meta_version = value;
        }
    }

    private static void UpdateMeta(System.Collections.Hashtable param)
    {
        // The message parameter is ignored; the payload is popped from BinDatabase's op_new_meta
        // table.
        BinTableItem table = BinDatabase.PopTable("op_new_meta");
        // Logged before the sequence check, so ignored pushes are logged too.
        Debuger.Log("svr_meta has update data = " + Encoding.Default.GetString(table.m_data));
        // Stale or repeated pushes are dropped: with m_last_seq 5, a table with sequence 5 or 3 is
        // ignored, and only 6 or more is applied.
        if (table.m_data_seq > m_last_seq)
        {

            // Meta data is stored even before login; only the reload below waits for
            // BinDatabase.LoginOver.
            SetMetaData(table.m_data);
            m_last_seq = table.m_data_seq;
            if (BinDatabase.LoginOver)
            {
                bool reload_flag = false;
                // Only a parsed JSON object can set the flag: reload_flag's n1 must equal 1, and
                // any other value or type leaves it false.
                if (null != m_meta_data && m_meta_data.type == JSONObject.Type.OBJECT)
                {
                    reload_flag = m_meta_data["reload_flag"].n1 == 1 ? true : false;
                }
                
                if (reload_flag)
                {
                    AssetUpdateManager.LoadMeta();
                }
            }
            
        }
    }

    public static void SetMetaData(byte[] bindata)
    {
        // Replaces the whole meta object; earlier keys are not merged in.
        m_meta_data = new JSONObject(bindata, false);
    }

    /// <summary>
    /// Before any update this is the empty JSONObject made by Init, or null if Init has not run.
    /// </summary>
    public static JSONObject GetMetaData()
    {
        return m_meta_data;
    }

    /// <summary>
    /// Returns true only when game, the current doc, equip and all nine op_* files load. sub_game
    /// and the sub doc are optional and only log on failure. Tables added before a failure are left
    /// in BinDatabase.
    /// </summary>
    public static bool LoadStaticFiles()
    {
        // game.bytes.txt is required: a null or undecodable result falls to the last else, which
        // logs "Load game error" and returns false.
        Load loaded = new Load("static_files", "game.bytes.txt");

        byte[] bg = loaded.bytes;
        if (bg != null && LoadStaticDataPB(bg))
        {

            // Clears the Load's own reference to the array once its tables are in BinDatabase; bg
            // itself still holds it.
            loaded.bytes = null;

            Load loadedSub = new Load("static_files", "sub_game.bytes.txt");
            byte[] bgSub = loadedSub.bytes;
            // Empty if body: sub_game is optional, so only the failure branch does anything, and
            // loading continues either way.
            if (bgSub != null && LoadStaticDataPB(bgSub))
            { }
            else
            {
                Debuger.LogError("[init]Load sub_game data failed");
            }
            loadedSub.bytes = null;

            // load doc
            string curDocName = LoginModel.GetCurDocName();
            Load loaded2 = new Load("static_files", curDocName);

            byte[] bg2 = loaded2.bytes;
            if (bg2 != null && LoadStaticDataPB(bg2))
            {
                
                loaded2.bytes = null;
                // load sub doc
                string curSubDocName = LoginModel.GetCurSubDocName();
                Load loadedSub2 = new Load("static_files",curSubDocName);
                byte[] bgSub2 = loadedSub2.bytes;
                // The sub doc is optional like sub_game: failure is logged and loading continues.
                if (bgSub2 != null && LoadStaticDataPB(bgSub2))
                {
                    
                }
                else
                {
                    Debuger.LogError("[init]Load sub_doc data failed");
                }
                loadedSub2.bytes = null;

                Load loaded3 = new Load("static_files", "equip.bytes.txt");

                byte[] bg3 = loaded3.bytes;
                // An equip failure is handled by the else far below, after all the op_* loads.
                if (bg3 != null && LoadStaticDataPB(bg3))
                {

                    loaded3.bytes = null;

                    Load loaded4 = new Load("static_files", "op_guide.bytes.txt");

                    byte[] bg4 = loaded4.bytes;
                    // op_* files skip LoadStaticDataPB: the raw bytes are stored as one table
                    // under a fixed name with update type 0, so any non-null content is accepted.
                    if (bg4 != null)
                    {
                        BinDatabase.AddTable("op_guide", 0, bg4);
                    }
                    else
                    {
                        // Each required-file failure is reported three ways: a CBLog entry, a
                        // UDPSender message and an error log, each tagged with
                        // Time.realtimeSinceStartup.
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op guide error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op guide error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op guide failed");
                        return false;
                    }

                    Load loaded5 = new Load("static_files", "op_dungeon_config.bytes.txt");
                    byte[] bg5 = loaded5.bytes;
                    if (bg5 != null)
                    {
                        BinDatabase.AddTable("op_dungeon_config", 0, bg5);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op dungeon config error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op dungeon config error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op dungeon config failed");
                        return false;
                    }

                    Load loaded6 = new Load("static_files", "op_dungeon_scene.bytes.txt");
                    byte[] bg6 = loaded6.bytes;
                    if (bg6 != null)
                    {
                        BinDatabase.AddTable("op_dungeon_scene", 0, bg6);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op dungeon scene error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op dungeon scene error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op dungeon scene failed");
                        return false;

                    }

                    Load loaded7 = new Load("static_files", "op_general_effect.bytes.txt");
                    byte[] bg7 = loaded7.bytes;
                    if (bg7 != null)
                    {
                        BinDatabase.AddTable("op_general_effect", 0, bg7);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op general effect error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op general effect error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op general effect failed");
                        return false;
                    }
                    Load loaded8 = new Load("static_files", "op_default_skill_effect.bytes.txt");
                    byte[] bg8 = loaded8.bytes;
                    if (bg8 != null)
                    {
                        BinDatabase.AddTable("op_default_skill_effect", 0, bg8);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op default skill effect error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op default skill effect error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op default skill effect failed");
                        return false;
                    }

                    Load loaded9 = new Load("static_files", "op_skill_show.bytes.txt");
                    byte[] bg9 = loaded9.bytes;
                    if (bg9 != null)
                    {
                        BinDatabase.AddTable("op_skill_show", 0, bg9);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op skill show error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op skill show error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op skill show failed");
                        return false;
                    }

                    Load loaded10 = new Load("static_files", "op_wild.bytes.txt");
                    byte[] bg10 = loaded10.bytes;
                    if (bg10 != null)
                    {
                        BinDatabase.AddTable("op_wild", 0, bg10);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op wild error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op wild error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op wild failed");
                        return false;
                    }

                    // op_slg_config (loaded12) is read before op_npc_config (loaded11); the
                    // variable numbers do not give the load order.
                    Load loaded12 = new Load("static_files", "op_slg_config.bytes.txt");
                    byte[] bg12 = loaded12.bytes;
                    if (bg12 != null)
                    {
                        BinDatabase.AddTable("op_slg_config", 0, bg12);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op slg config error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op slg config error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op slg config failed");
                        return false;
                    }

                    Load loaded11 = new Load("static_files", "op_npc_config.bytes.txt");
                    byte[] bg11 = loaded11.bytes;
                    if (bg11 != null)
                    {
                        BinDatabase.AddTable("op_npc_config", 0, bg11);
                    }
                    else
                    {
                        LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load op npc config error," + Time.realtimeSinceStartup, null, true, false);
                        UDPSender.sendMessage("[LoadingTrack]Load op npc config error, " + Time.realtimeSinceStartup);
                        Debuger.LogError("[init]Load op npc config failed");
                        return false;
                    }

                    // Runs a full collection once, only after every table has loaded; the failure
                    // returns skip it.
                    System.GC.Collect();

                    return true;


                }
                else
                {
                    LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load equip error, " + Time.realtimeSinceStartup, null, true, false);
                    UDPSender.sendMessage("[LoadingTrack]Load equip error, " + Time.realtimeSinceStartup);
                    Debuger.LogError("[init]Load euip data failed");
                    return false;
                }
            }
            else
            {
                LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load doc error, " + curDocName + ", " + Time.realtimeSinceStartup, null, true, false);
                UDPSender.sendMessage("[LoadingTrack]Load doc error, "+curDocName+", " + Time.realtimeSinceStartup);
                Debuger.LogError("[init]Load doc data failed");
                return false;
            }
        }
        else
        {
            LogManager.CBLog(CB_LOG_TYPE.OTHER, "[LoadingTrack]Load game error, "+Time.realtimeSinceStartup, null, true, false);
            UDPSender.sendMessage("[LoadingTrack]Load game error, " + Time.realtimeSinceStartup);
            Debuger.LogError("[init]Load game data failed");
            return false;
        }
    }

    /// <summary>
    /// Decodes a protobuf ClientResponse and adds each TableDomData to BinDatabase under its table
    /// name and update type. It returns false only when deserialization throws; an empty table list
    /// still returns true.
    /// </summary>
    private static bool LoadStaticDataPB(byte[] raw_bytes)
    {
        client_netio_protocol.ClientResponse ret_data = null;
        using (var ms = new MemoryStream())
        {
            // Position is reset to 0 because Deserialize reads from the current position, which
            // Write leaves at the end.
            ms.Write(raw_bytes, 0 , raw_bytes.Length);
            ms.Position = 0;
            try
            {
                ret_data = ProtoBuf.Serializer.Deserialize<client_netio_protocol.ClientResponse>(ms);
                Debuger.Log("unserialize static data suc");
            }
            catch (Exception e)
            {
                Debug.LogError("unserialize static data failed, " + e.Message);
                // The exception message goes to Unity's log; the caller then takes its own failure
                // branch.
                return false;
            }
        }

        // Tables are added in the order they appear; nothing is added when decoding fails, since
        // the method has already returned.
        for (int i = 0; i < ret_data.table_dom_data.Count; ++i)
        {
            client_netio_protocol.TableDomData data = ret_data.table_dom_data[i];
            BinDatabase.AddTable(data.table_name, data.updt_type, data.dom_data);
        }

        return true;
    }


}
