/*
 * Serializable tuning data for the walking crowd: which figure models to use, per-scene path data,
 * and lower and upper bounds for walk time, stay time, rounds and sign actions.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MainCityPeopleConfig {

    public List<ModelConfig> walk_people;
    public List<SceneConfig> scene;
    public float walk_time_lower_limit;
    public float walk_time_upper_limit;
    public float stay_time_lower_limit;
    public float stay_time_upper_limit;
    public float stay_time_after_sign_action_lower_limit;
    public float stay_time_after_sign_action_upper_limit;
    public int round_upper_limit;
    public int round_lower_limit;
    public int sign_action_lower_limit;
    public int sign_action_upper_limit;
}
