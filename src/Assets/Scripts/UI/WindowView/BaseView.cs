/*
 * Abstract view base that declares the init, uninit, open and close entry points the controller's
 * renders call by name. It also keeps a local parameter table that AddParam overwrites key by key,
 * ClearParam empties and SetParam replaces.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseView : MonoBehaviour
{
    public Transform m_trans;

    #region base_action
    public abstract void view_init(Hashtable map);
    
    public abstract void view_uninit(Hashtable map);

    public abstract IEnumerator view_open(Hashtable map);

    public abstract IEnumerator view_close(Hashtable map);
    #endregion

    public Hashtable m_param = new Hashtable();

    #region param
    public void AddParam(object key, object val)
    {
        if (m_param.Contains(key))
            m_param.Remove(key);   
        m_param.Add(key, val);
    }

    public void ClearParam()
    {
        m_param.Clear();
    }

    public void SetParam(Hashtable param)
    {
        m_param = param;
    }
    #endregion
}
