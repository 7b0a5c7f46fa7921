/*
 * Wraps the battle camera's Animator. It swaps in iphonex_ani_ctl when TelnoNex.IsHighScreen is
 * true, plays states by name, and sets playback speed from three inspector values through Focus,
 * Move and Stay. CoroutinePlay yields every frame until OnAnimatorEnd sets is_end. Unity animation
 * events call methods by name, so the played clip has to call OnAnimatorEnd or the coroutine never
 * finishes.
 */
using UnityEngine;
using System.Collections;

public class BattleCamAnimatorCtl : MonoBehaviour 
{
    public RuntimeAnimatorController iphonex_ani_ctl;

    private Animator ani;
    /// <summary>
    /// Cleared by CoroutinePlay and set by OnAnimatorEnd.
    /// </summary>
    private bool is_end = false;
    public float feature_camera_focus_speed  = 1.0f;
    public float feature_camera_move_speed = 1.0f;
    public float feature_camera_stay_speed = 1.0f;

    void Awake()
    {
		ani = GetComponent<Animator> ();
		// The controller is swapped in Awake, before any Play call can use it.
		if (TelnoNex.IsHighScreen ()) 
		{
			ani.runtimeAnimatorController = iphonex_ani_ctl;
		}
    }

    void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    public void Play( string cam_name )
    {
        ani.Play( cam_name );
    }

    public IEnumerator CoroutinePlay( string cam_name )
    {
        is_end = false;
        ani.Play( cam_name );
        while ( !is_end )
        {
            yield return null;
        }
    }

    public void SetAnimatorEnabled( bool enabled )
    {
        this.ani.enabled = enabled;
    }

    /// <summary>
    /// A speed of 1 restores normal playback after Focus, Move or Stay.
    /// </summary>
    public void ResetAnimatorSpeed()
    {
        ani.speed = 1;
    }

    void OnAnimatorEnd()
    {
        is_end = true;
    }

    public void Focus()
    {
        ani.speed = feature_camera_focus_speed;
    }

    public void Move()
    {
        ani.speed = feature_camera_move_speed;
    }

    public void Stay()
    {
        ani.speed = feature_camera_stay_speed;
    }
}
