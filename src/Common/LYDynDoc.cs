/*
 * Fills the m_doc template by replacing the tokens STRING0, STRING1 and so on with the given
 * strings, then shows the result on this object's UILabel. Example: "Lv STRING0" with ["5"]
 * becomes "Lv 5".
 */
using UnityEngine;

public class LYDynDoc : MonoBehaviour {
    public string m_doc;
    public int m_id;

    UILabel m_label;
    
    public void SetLocalText(string[] strs)
    {
        string ret = m_doc;
        for (int i = 0, imax = strs.Length; i < imax; i ++)
        {
            ret = ret.Replace("STRING" + i, strs[i]);
        }

        // The label is looked up lazily; without one, the text is built but not shown.
        if (m_label == null)
        {
            m_label = gameObject.GetComponent<UILabel>();
        }

        if (m_label != null)
        {
            m_label.text = ret;
        }
    }
}
