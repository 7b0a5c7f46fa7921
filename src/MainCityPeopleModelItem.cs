/*
 * Pairs a spawned figure object with the model settings it came from, plus a flag marking whether
 * it is handed out.
 */
using UnityEngine;

public class MainCityPeopleModelItem {
    public GameObject modelObj;
    public ModelConfig modelConfig;
    private bool m_used;

    public MainCityPeopleModelItem(ModelConfig modelConfig, GameObject modelObj)
    {
        this.modelConfig = modelConfig;
        this.modelObj = modelObj;
    }

    public bool Used
    {
        get
        {
            return m_used;
        }

        set
        {
            m_used = value;
        }
    }
}
