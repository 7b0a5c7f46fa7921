/*
 * Runs queued HTTP GET requests through Unity's WWW and turns each response into table payloads.
 * After Init, NetHttpHelper starts a SendRequest coroutine each frame, and each coroutine takes
 * one package queued by AddPackage. It polls the download until it finishes or the package's
 * timeout passes. ParseData then reads a JSON header and uses StringSplit to cut bracketed table
 * entries out of the body, decrypting and splitting each payload once more. The result or error is
 * written to the package and handed, with its sequence number, to the callback set by
 * SetPackageReceiveCallback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;
using LitJson;
//使用UnityEngine.WWW类实现httpClient
//管理发送请求组合以及回包解析


public class NetHttp
{

    /// <summary>
    /// Negative results of ParseData; SendRequest treats any negative ParseData result as one of
    /// these and records it only as text.
    /// </summary>
    public enum DATA_ERROR
    {
        PARAM_NULL = -1,
        PARSE_NULL = -2,
        HEADER_NULL = -3,
        NO_RET_CODE = -4,
        NO_RET_TIME = -5,
        NO_DATD = -6
    }

    /// <summary>
    /// Results of StringSplit; NORMAL is zero and every failure is negative.
    /// </summary>
    public enum SPLIT_ERROR
    {
        NORMAL = 0,
        HEADER_OUT_OF_INDEX = -1,
        DATA_OUT_OF_INDEX = -2,
        FORMAT_ERR = -3
    }


    /// <summary>
    /// Set by SetPackageReceiveCallback and called at the end of every SendRequest that took a
    /// package; SendRequest assumes it has been set.
    /// </summary>
    private static Callback<int, HttpPackage> m_receive_call_back = null;
    private static long m_last_request_cost = 0;
    /// <summary>
    /// FIFO queue of packages; each SendRequest takes the front item.
    /// </summary>
    private static List<HttpPackage> m_waiting_list = new List<HttpPackage>();
    /// <summary>
    /// The component whose Update starts a SendRequest coroutine each frame; ClearPackage stops its
    /// coroutines, so Init must run before ClearPackage.
    /// </summary>
    public static NetHttpHelper m_netHelper;

    /// <summary>
    /// Capacity in bytes (102400) of the two decrypt buffers, also passed as their size to
    /// ExternalLib.DecryptContent.
    /// </summary>
    public static int RESPONSE_LENGTH = 1024 * 100;
    /// <summary>
    /// Decrypted output of ParseData is written here and split again from index 0; the buffer is
    /// shared by every call and not cleared between uses.
    /// </summary>
    static byte[] s_data_bytes = new byte[RESPONSE_LENGTH];
    static byte[] s_data_bytes_temp = new byte[RESPONSE_LENGTH];
    /// <summary>
    /// One table entry cut from a response by StringSplit, which fills the name, md5, timestamp,
    /// encryption flag, declared length, payload and dom type; the other fields keep their defaults
    /// here.
    /// </summary>
    public class DataTableBrief
    {
        public string m_table_name;
        public string m_md5;
        public long m_timestamp;
        public int m_en_flag;
        public long m_data_len;
        public byte[] m_byte_data;
        public long m_seq_num;
        public int m_update_type;
        public int m_dom_type;
        public bool m_is_bin_json;
        public int m_uid;
        public int m_sid;
        public DataTableBrief()
        {

        }
    }       

    /// <summary>
    /// Adds the helper only once, so repeated calls do not add a second coroutine driver.
    /// </summary>
    public static void Init()
    {
        if (m_netHelper == null)
        {
            m_netHelper = Manager.GetManagerObj().AddComponent<NetHttpHelper>();
        }
    }

    public static void SetPackageReceiveCallback(Callback<int, HttpPackage> fin_cb)
    {
        m_receive_call_back = fin_cb;
    }

    public static void AddPackage(HttpPackage pkg)
    {
        m_waiting_list.Add(pkg);
    }

    public static void RemovePackage(int seq)
    {
        
    }

    /// <summary>
    /// Stopping the helper's coroutines also drops requests already downloading, so their callbacks
    /// never fire.
    /// </summary>
    public static void ClearPackage()
    {
        m_waiting_list.Clear();
        m_netHelper.StopAll();
    }

    /// <summary>
    /// Handles at most one package per call; because NetHttpHelper starts a new call every frame,
    /// several requests can be downloading at once, each in its own coroutine.
    /// </summary>
    public static IEnumerator SendRequest()
    {
        HttpPackage pkg = null;
        if (m_waiting_list.Count == 0)
        {
            yield break;
        }
      
        pkg = m_waiting_list[0];
        m_waiting_list.RemoveAt(0);
        // Real time is used so the timeout and the measured cost ignore Time.timeScale.
        float begin_time = Time.realtimeSinceStartup;
        float curr_time = begin_time;
        bool is_time_out = false;
        WWW www = null;
        if (string.IsNullOrEmpty(pkg.m_url) == false)
        {
            www = new WWW(pkg.m_url);
            // Checks once per frame; the loop ends on completion or in the first frame after more
            // than m_time_out seconds, e.g. just past 15 seconds for a 15 second timeout.
            while (www.isDone == false && is_time_out == false)
            {
                curr_time = Time.realtimeSinceStartup;
                if (curr_time - begin_time > pkg.m_time_out)
                {
                    Debuger.LogError("async request time out, cost: " + (curr_time - begin_time));
                    is_time_out = true;
                }
                yield return null;
            }

            // A transport error or timeout is reported as NetHttpProtocol.NET_ERR and the body is
            // not parsed.
            if (www.error != null || is_time_out != false)
            {
                Debuger.LogError(Time.realtimeSinceStartup + ":[Net error]: " + pkg.m_url + " , err= " + www.error + " , time_out= " + is_time_out);
                if (www.error != null)
                {
                    pkg.m_error = www.error;
                }
                if (is_time_out == true)
                {
                    pkg.m_is_time_out = is_time_out;
                }
                pkg.m_ret_code = NetHttpProtocol.NET_ERR;
            }
            else
            {
                // A non-negative result is the server's ret_code; a negative one is a DATA_ERROR,
                // stored only as text in m_error, and m_ret_code is not set here.
                int ret_code = ParseData(www.bytes, ref pkg);
                if (ret_code < 0)
                {
                    Debug.LogError("parse http data error:" + (DATA_ERROR)ret_code);
                    pkg.m_error = ((DATA_ERROR)ret_code).ToString();
                }
                else
                {
                    pkg.m_ret_code = ret_code;
                }
            }
        }
        else
        {
            // An empty URL skips the download but still reaches the callback below, with m_error
            // set.
            Debuger.LogError("[Net error]: request_url null or empty");
            pkg.m_error = "request url empty.";
        }

       

        // Cost in seconds runs from dequeue to here and is also passed to NetReq.SetLastNetCost,
        // which sends it with the next request as reqcost.
        pkg.m_time_cost = Time.realtimeSinceStartup - begin_time;
        NetReq.SetLastNetCost(pkg.m_time_cost);
        // Reached on every path that took a package, errors included, so the receiver gets a
        // result for each dequeued package.
        m_receive_call_back(pkg.m_seq, pkg);
    }
    /// <summary>
    /// 数据格式为:  {...}[...]...{...}[...]
    /// </summary>
    private static int ParseData(byte[] data, ref HttpPackage pkg)
    {
        // Expects a JSON header object followed by bracketed table entries. Returns a DATA_ERROR
        // if the header, its ret_code or its ret_time_s is missing, the server's ret_code if that
        // is non-zero and refresh_code is not 1, and otherwise ret_code after adding the tables
        // found to pkg.m_data_list.
        if (data == null || data.Length == 0)
        {
            return (int)DATA_ERROR.PARSE_NULL;
        }
        //解析header
        int cur_index = 0;

        // Placeholder; GetResHeader replaces it with an array sized to the header.
        byte[] res_header = new byte[10];
        if (GetResHeader(data, ref res_header, ref cur_index) == false)
        {
            return (int)DATA_ERROR.HEADER_NULL;
        }

        JSONObject content = new JSONObject(res_header, false);
        if (JSONObject.IsValid(content) == false)
        {
            return (int)DATA_ERROR.HEADER_NULL;
        }
        if (content.HasField("ret_code") == false)
        {
            return (int)DATA_ERROR.NO_RET_CODE;
        }
        int ret_code = (int)content["ret_code"].n;

        LogManager.LocalLog("[seq]:" + pkg.m_seq + ", time:" + TimerManager.GameTime() + ", ret_code:" + ret_code);

        // A non-zero ret_code lets parsing continue only when the header also carries refresh_code
        // 1; otherwise the code is returned with no tables.
        int refresh_code = 0;
        if (ret_code != 0)
        {
            if (content.HasField("refresh_code"))
            {
                refresh_code = (int)content["refresh_code"].n;
            }

            if (refresh_code != 1)
            {
                return ret_code;
            }
        }

        if (content.HasField("ret_time_s") == false)
        {
            return (int)DATA_ERROR.NO_RET_TIME;
        }

        // First pass: the outer entries, scanned from just after the header's closing brace; each
        // of their payloads is itself a sequence of entries.
        Dictionary<string, DataTableBrief> _dic = new Dictionary<string, DataTableBrief>();
        int ret_idx = StringSplit(data, ref _dic, cur_index);

        if (ret_idx != (int)SPLIT_ERROR.NORMAL)
        {
            Debug.LogError("string split failed: " + ((SPLIT_ERROR)ret_idx));
            return (int)DATA_ERROR.PARSE_NULL;
        }

        // Second pass gathers the inner tables of every outer payload into one dictionary, so a
        // table name repeated across payloads keeps the last one.
        Dictionary<string, DataTableBrief> dic = new Dictionary<string, DataTableBrief>();
        foreach (string key in _dic.Keys)
        {
            DataTableBrief val = _dic[key];
            // Flag 1 marks an encrypted payload, which is decrypted into s_data_bytes and split
            // from there; any other flag splits the raw bytes.
            if (val.m_en_flag == 1)
            {
                int decrypt_ret = ExternalLib.DecryptContent(val.m_byte_data, val.m_byte_data.Length, s_data_bytes, RESPONSE_LENGTH,
                    s_data_bytes_temp, RESPONSE_LENGTH, false);

                if (decrypt_ret < 0)
                {
                    Debug.LogError("decrypt failed: [" + key + "]  " + decrypt_ret);
                    string tmp = "[decrypt content error], code:" + ret_code + ", refresh_code:" +
                                 refresh_code + ", seq:" + pkg.m_seq + ", data_len:" + val.m_byte_data.Length
                                 + ", ret:" + decrypt_ret;
                    
                    Hashtable tmp_key = new Hashtable();
                    tmp_key.Add("log_content", tmp);
                    MsgManager.Broadcast(MsgHelper.Action("system", "action_send_operate_log"), tmp_key);
                    // A failed decrypt skips only this payload; the others are still used.
                    continue;
                }
                // need_save is true so every inner table takes the outer entry's timestamp instead
                // of its own.
                ret_idx = StringSplit(s_data_bytes, ref dic, 0, true, val.m_timestamp);
            }
            else
            {
                ret_idx = StringSplit(val.m_byte_data, ref dic, 0, true, val.m_timestamp);

            }

            if (ret_idx != (int)SPLIT_ERROR.NORMAL)
            {
                LogManager.DebugLog("DataManager string split failed: [" + key + "]  " + ((SPLIT_ERROR)ret_idx));
                Debug.LogError("DataManager string split failed: [" + key + "]  " + ((SPLIT_ERROR)ret_idx));
                // A failed inner split is logged and that payload skipped without failing the
                // whole response.
                continue;
            }
        }
        // Only name and bytes are passed on; md5, flags and length stop here.
        foreach (string tmpkey in dic.Keys)
        {
            DataTableBrief val = dic[tmpkey];

            NetReq.TableDataNode node;
            node = new NetReq.TableDataNode();
            node.m_table_name = val.m_table_name;
            node.m_data = val.m_byte_data;
            pkg.m_data_list.Add(node);
        }

        return ret_code;
    }

    private static bool GetResHeader(byte[] data, ref byte[] res_header, ref int cur_index)
    {
        if (data == null || data.Length == 0)
        {
            return false;
        }

        int header_start = -1;
        int header_end = -1;

        // Finds the first '}' and the last '{' before it; a '{' at index 0 is not taken as a
        // start, so the header must follow at least one leading byte.
        for (int i = 0; i < data.Length; ++i)
        {
            char c = (char)data[i];
            if (c == '{')
            {
                if (i != 0)
                {
                    header_start = i;
                }
            }
            else if (c == '}')
            {
                header_end = i;
                break;
            }
        }
       
        // E.g. for the bytes x{a}[ the start is 1 and the end 3, so res_header gets 3 bytes and
        // cur_index becomes 4.
        if (header_start != -1 && header_end != -1 && header_start < header_end)
        {
            res_header = new byte[header_end - header_start + 1];
            Array.Copy(data, header_start, res_header, 0, header_end - header_start + 1);
            cur_index = header_end + 1;
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Scans charArray from index count for entries [name:md5:timestamp:flag:length] each followed
    /// by its payload, adding one DataTableBrief per entry to tables_dic. Returns NORMAL or the
    /// first SPLIT_ERROR met; scanning also ends at the first zero byte or the end of the array.
    /// With need_save set, every entry's timestamp is replaced by the timestamp argument.
    /// </summary>
    public static int StringSplit(byte[] charArray, ref Dictionary<string, DataTableBrief> tables_dic
            , long count = 0, bool need_save = false, long timestamp = 0)
    {
        List<string> keyList = new List<string>();
        int ret = (int)SPLIT_ERROR.NORMAL;

        long data_len = 0;
        long start_idx = -1;


        while (count < charArray.Length)
        {
            char c = (char)charArray[count];
            if (c == '\0')//末尾
            {
                break;
            }


            switch (c)
            {
                // A later '[' before any ']' restarts the header, so only the last opening bracket
                // counts.
                case '[':
                    start_idx = count;
                    ++count;
                    break;
                // A ']' with no open '[' is skipped like any other byte.
                case ']':
                    if (start_idx != -1)
                    {
                        // Header length excludes both brackets; an empty header such as [] is
                        // ignored.
                        data_len = count - start_idx - 1;
                        if(data_len <= 0 )
                        {
                            start_idx = -1;
                            ++count;
                            continue;
                        }

                        byte[] byt = new byte[data_len];
                        try
                        {
                            Array.Copy(charArray, start_idx + 1, byt, 0, data_len);
                        }
                        catch
                        {
                            ret = (int)SPLIT_ERROR.HEADER_OUT_OF_INDEX;
                            break;
                        }

                        string str_tmp = System.Text.Encoding.UTF8.GetString(byt);
                        string[] header_arr = str_tmp.Split(':');
                        // At least five ':'-separated fields are required and extra ones are
                        // ignored, so the name and md5 must not contain ':'.
                        if (header_arr.Length >= 5)
                        {
                            DataTableBrief node = new DataTableBrief();
                            try
                            {
                                node.m_table_name = header_arr[0];
                                node.m_md5 = header_arr[1];

                                node.m_timestamp = long.Parse(header_arr[2]);
                                node.m_en_flag = int.Parse(header_arr[3]);
                                node.m_data_len = long.Parse(header_arr[4]);
                                node.m_dom_type = 1;
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("start_idx=" + start_idx + ", count=" + count + ", str_tmp=" + str_tmp);
                                Debug.LogError(e.ToString());
                                ret = (int)SPLIT_ERROR.FORMAT_ERR;
                                break;
                            }

                            // count is the index of ']'. An encrypted payload starts 11 bytes
                            // after it and is data_len-2 long; a plain one starts 10 bytes after
                            // it and is data_len long. E.g. ']' at 20 with length 6: encrypted
                            // copies bytes 31 to 34, plain copies 30 to 35.
                            if (node.m_en_flag == 1)//是加密表
                            {
                                // Keeps the copy inside the array; e.g. with a 40-byte array and
                                // ']' at 20, an encrypted entry may declare at most length 11.
                                if (node.m_data_len < 2 || node.m_data_len - 2 > charArray.Length - (count + 10 + 1))
                                {
                                    ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                    break;
                                }
                                node.m_byte_data = new byte[node.m_data_len - 2];
                                try
                                {
                                    Array.Copy(charArray, count + 10 + 1, node.m_byte_data, 0, node.m_data_len - 2);
                                }
                                catch
                                {
                                    ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                    break;
                                }
                            }
                            else// 未加密表
                            {

                                // With a 40-byte array and ']' at 20, a plain entry may declare at
                                // most length 10.
                                if (node.m_data_len < 0 || node.m_data_len > charArray.Length - (count + 10))
                                {
                                    ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                    break;
                                }
                                node.m_byte_data = new byte[node.m_data_len];
                                try
                                {
                                    Array.Copy(charArray, count + 10, node.m_byte_data, 0, node.m_data_len);
                                }
                                catch
                                {
                                    ret = (int)SPLIT_ERROR.DATA_OUT_OF_INDEX;
                                    break;
                                }
                            }

                            if (need_save == true)
                            {
                                node.m_timestamp = timestamp;
                            }
                            // An entry with a name already present replaces the earlier one rather
                            // than making Add throw.
                            if (tables_dic.ContainsKey(node.m_table_name) == true)
                            {
                                tables_dic.Remove(node.m_table_name);
                                tables_dic.Add(node.m_table_name, node);
                            }
                            else
                            {
                                tables_dic.Add(node.m_table_name, node);
                            }

                            // Resumes after the payload in both cases: ']' at 20 with length 6
                            // resumes at 36, and the encrypted copy leaves out the bytes at 30 and
                            // 35.
                            count = count + 10 + node.m_data_len;
                            start_idx = -1;
                        }
                        else
                        {
                            // Fewer than five fields stops the scan with FORMAT_ERR.
                            Debug.LogError("data header error:<" + str_tmp + ">, start_idx=" + start_idx + ", count=" + count);

                            string key_descrip = string.Empty;

                            foreach (string key in keyList)
                            {
                                key_descrip += key + ",";
                            }

                            Debug.LogError("correct add key list = " + key_descrip);

                            ret = (int)SPLIT_ERROR.FORMAT_ERR;
                            break;
                        }
                    }
                    else
                    {
                        ++count;
                    }
                    break;
                default:
                    ++count;
                    break;
            }

            // Every error first breaks out of the switch, so this check is what ends the loop and
            // the first error is returned.
            if (ret != (int)SPLIT_ERROR.NORMAL)
            {
                for (int n = 0; n < keyList.Count; n++)
                {
                    tables_dic.Remove(keyList[n]);
                }
                break;
            }
        }

        return ret;
    }



    public static string GetLastNetCost()
    {
        return (m_last_request_cost * 1000).ToString();
    }
}
