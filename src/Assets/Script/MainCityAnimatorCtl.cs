/*
 * Each of the three Over methods broadcasts a fixed MainCity message to Lua, with "nothing" as its
 * argument. DestroyAnimator removes the Animator component from this GameObject when one is
 * attached.
 */
using UnityEngine;

public class MainCityAnimatorCtl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void NearToFarOver() {
        MsgManager.BroadcastToLua("MainCity:action_near_to_far_over", "nothing");
    }

    public void FarToNearOver() {
        
        MsgManager.BroadcastToLua("MainCity:action_far_to_near_over", "nothing");
    }

    public void TimeAgeOVer() {
        
        MsgManager.BroadcastToLua("MainCity:action_time_age_over", "nothing");
    }
    public void DestroyAnimator() {
        var animator = gameObject.GetComponent<Animator>();
        if (animator != null) {
            Destroy(animator);
        }
    }
}
