/*
 * Caches objects by key with a size limit, keeping m_key_list ordered from least to most recently
 * added or read, so eviction takes from the front. GetObject moves a found key to the end.
 * AddObject replaces an existing key, appends it, optionally files it under an asset bundle path,
 * then evicts once the count passes the limit. Without CanRemove the oldest entry goes; with it,
 * ForceCheckDel evicts approved entries together with the keys sharing their bundle. HandleRemove
 * hears of evictions and deletions, and HandlePreAddCallback runs before each add.
 */
using UnityEngine;

using System;


using System.Collections.Generic;



public class ObjectPool <K, T>

{

	public delegate void HandleFunc (K key, T cur_object);

	public HandleFunc HandleRemove;



	public delegate bool MatchFunc(K key, T cur_object);

	public MatchFunc CanRemove;



	public delegate void HandleAddFunc();

	public HandleAddFunc HandlePreAddCallback;



	/// <summary>
	/// m_obj_hash and m_key_list hold the same keys, and each add and removal path changes both.
	/// </summary>
	private Dictionary<K, T> m_obj_hash = new Dictionary<K, T>();

	/// <summary>
	/// Maps an asset bundle path to the keys added with it. AddObject is the only method that
	/// writes it, and it never stores an empty path.
	/// </summary>
	private Dictionary<string, List<K>> obj_assetbundle_hash = new Dictionary<string, List<K>>();

	private BetterList<K> m_key_list = new BetterList<K>();

	private int m_pool_size;



	public ObjectPool(int size)

	{

		m_pool_size = size;

	}



	public void SetMaxPoolSize(int size)

	{

		m_pool_size = size;

	}



	public int GetUsedSize()

	{

		return m_key_list.size;

	}



	public bool ContainsKey(K key)

	{

		return m_obj_hash.ContainsKey(key);

	}



	public void Clear()

	{

		m_obj_hash.Clear();

		m_key_list.Clear();

	}



	public T this [K key]

	{

		get

		{

			T ret = default(T);



			GetObject(key, ref ret);



			return ret;

		}

	}



	public bool GetObject(K cur_key, ref T ret)

	{

		if (m_obj_hash.ContainsKey(cur_key))

		{

			ret = m_obj_hash[cur_key];



			// The Equals(null) test also catches destroyed Unity objects, whose reference is not
			// null; such an entry is dropped and false is returned.
			if (ret == null || ret.Equals(null))

			{

				m_key_list.Remove(cur_key);

				m_obj_hash.Remove(cur_key);

				return false;

			}



			// Moves the key to the end, marking it most recently used. Example: with pool size 2
			// holding A then B, reading A gives the order B, A, so adding C evicts B.
			for (int i = 0; i < m_key_list.size; i ++)

			{

				if (m_key_list[i].Equals(cur_key))

				{

					m_key_list.RemoveAt(i);

					m_key_list.Add(cur_key);

					break;

				}

			}



			return true;

		}

		else

		{

			return false;

		}

	}



	public void AddObject(K cur_key, T cur_object, string asset_bundle_path = "")

	{

		if (HandlePreAddCallback != null)

			HandlePreAddCallback();



		// Re-adding a key drops its old position and value first, so it lands at the end as newest
		// with no duplicate.
		if (m_obj_hash.ContainsKey(cur_key))

		{

			for (int i = 0; i < m_key_list.size; i ++)

			{

				if (m_key_list[i].Equals(cur_key))

				{

					m_key_list.RemoveAt(i);

					break;

				}

			}

			m_obj_hash.Remove(cur_key);

		}



		m_key_list.Add(cur_key);

		m_obj_hash.Add(cur_key, cur_object);



		if (!string.IsNullOrEmpty(asset_bundle_path))

		{

			List<K> key_list = new List<K>();

			if (obj_assetbundle_hash.ContainsKey(asset_bundle_path))

			{

				key_list = obj_assetbundle_hash[asset_bundle_path];

			}

			else

			{

				obj_assetbundle_hash.Add(asset_bundle_path, key_list);

			}



			if (!key_list.Contains(cur_key))

			{

				key_list.Add(cur_key);

			}

		}



		// In the plain case only the single oldest entry is removed per add, even if
		// SetMaxPoolSize has left the pool further over the limit.
		if (m_key_list.size > m_pool_size)

		{

            if (CanRemove == null)

            {

                K del_key = m_key_list[0];

                T del_obj = m_obj_hash[del_key];

                m_key_list.RemoveAt(0);

                m_obj_hash.Remove(del_key);



                if (HandleRemove != null)

                {

                    HandleRemove(del_key, del_obj);

                }

            }

            else

            {

                ForceCheckDel (cur_key, asset_bundle_path);

            }

		}

	}



    public void ClearObjList()

    {

        // Walks from newest to oldest so RemoveAt(i) leaves the unvisited indices in place. It
        // needs CanRemove set, and it removes every entry CanRemove approves, whatever the size
        // limit.
        for (int i = m_key_list.size - 1; i >= 0; i--)

        {

            if (CanRemove(m_key_list[i], m_obj_hash[m_key_list[i]]))

            {

                K del_key = m_key_list[i];

                T del_obj = m_obj_hash[del_key];

                m_key_list.RemoveAt(i);

                m_obj_hash.Remove(del_key);



                if (HandleRemove != null)

                {

                    HandleRemove(del_key, del_obj);

                }

            }

        }

    }



    public void ForceCheckDel(K cur_key, string asset_bundle_key = "")

    {

        List<K> tmp_key_list = new List<K>();

        // Scans from oldest, skipping the key just added and anything sharing its bundle. An
        // approved entry schedules every key of its bundle for removal, though HandleRemove is
        // called for that entry only. Scanning stops once the remaining keys would fit the limit.
        // Removals happen after the loop so the indices stay valid during it.
        for (int i = 0; i < m_key_list.size; i++)

        {

            if (CanRemove(m_key_list[i], m_obj_hash[m_key_list[i]]))

            {

                if (!m_key_list[i].Equals(cur_key) &&

                    !IsSameAssetBundle(m_key_list[i], asset_bundle_key))

                {

                    tmp_key_list.AddRange(GetSameAssetBundleKeyList(m_key_list[i]));



                    K del_key = m_key_list[i];

                    T del_obj = m_obj_hash[del_key];

                    if (HandleRemove != null)

                    {

                        HandleRemove(del_key, del_obj);

                    }

                }

            }



            if (m_key_list.size - tmp_key_list.Count <= m_pool_size)

            {

                break;

            }

        }



        for (int i = 0; i < tmp_key_list.Count; i ++)

        {

            m_key_list.Remove(tmp_key_list[i]);

            m_obj_hash.Remove(tmp_key_list[i]);

        }

    }



    public bool IsSameAssetBundle(K key, string assetbundle_path)

    {

        bool ret = false;

        if (obj_assetbundle_hash.ContainsKey(assetbundle_path))

        {

            if (obj_assetbundle_hash[assetbundle_path].Contains(key))

            {

                ret = true;

            }

        }

        return ret;

    }



    public List<K> GetSameAssetBundleKeyList(K key)

    {

        List<K> ret_list = new List<K>();

        // A key with no recorded bundle gets an empty path, which AddObject never stores, so the
        // returned list holds just the key itself.
        string asset_path = GetAssetPathByKey(key);



        if (obj_assetbundle_hash.ContainsKey(asset_path))

        {

            ret_list.AddRange(obj_assetbundle_hash[asset_path]);

        }

        else

        {

            ret_list.Add(key);

        }

        return ret_list;

    }



    private string GetAssetPathByKey(K key)

    {

        string asset_path = string.Empty;

        foreach (KeyValuePair<string, List<K>> pair in obj_assetbundle_hash)

        {

            if (pair.Value.Contains(key))

            {

                asset_path = pair.Key;

                break;

            }

        }

        return asset_path;

    }





	public void DeleteObject(K cur_key)

	{

		// Unlike eviction, deletion ignores CanRemove and asset bundles: it removes only this key
		// and reports it to HandleRemove.
		if (m_obj_hash.ContainsKey(cur_key))

		{

			for (int i = 0; i < m_key_list.size; i ++)

			{

				if (m_key_list[i].Equals(cur_key))

				{

					m_key_list.RemoveAt(i);

					break;

				}

			}

			T del_obj = m_obj_hash[cur_key];

			m_obj_hash.Remove(cur_key);



			if (HandleRemove != null)

			{

				HandleRemove(cur_key, del_obj);

			}

		}

	}



	public Dictionary<K, T> GetObjectHash()

	{

		// Returns the internal dictionary itself, not a copy; m_key_list is not updated by changes
		// made through it.
		return m_obj_hash;

	}



	public int GetObjectSize()

	{

		return m_key_list.size;

	}

}
