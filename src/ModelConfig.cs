/*
 * Serializable figure variant: candidate prefab names, a sound name and a speed range that is
 * sampled afresh on every read of speed.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModelConfig
{
    public int id;
    public List<string> model_list = new List<string>();
    public float speed_lower_limit;
    public float speed_upper_limit;
    public string sound_name;

    public float speed
    {
        get
        {
            return UnityEngine.Random.Range(speed_lower_limit, speed_upper_limit);
        }
    }
}
