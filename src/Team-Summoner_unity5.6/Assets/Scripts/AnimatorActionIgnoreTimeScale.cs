/*
 * Switches its Animator between unscaled and normal time every frame. With ApplyToAllAction set,
 * it always runs unscaled. Otherwise it runs unscaled only while layer 0 is in the "Base
 * Layer.Idle" state and normal in any other state. updateMode is written only when it differs from
 * the wanted mode.
 */
using UnityEngine;

public class AnimatorActionIgnoreTimeScale : MonoBehaviour 
{
    /// <summary>
    /// This is a full-path hash, so it is compared with fullPathHash and not with the short state
    /// name hash.
    /// </summary>
    private static int IDLE_HASH = Animator.StringToHash("Base Layer.Idle");

    private Animator ani;

    public bool ApplyToAllAction { get; set; }

    public AnimatorActionIgnoreTimeScale()
    {

    }

	// Use this for initialization
	void Start () 
	{
        ani = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () 
	{
		if( ApplyToAllAction )
        {
            if (ani.updateMode != AnimatorUpdateMode.UnscaledTime)
            {
                ani.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
            return;
        }
        // Only layer 0 is checked; other layers do not affect the mode.
        if (ani.GetCurrentAnimatorStateInfo(0).fullPathHash == IDLE_HASH)
        {
            if ( ani.updateMode != AnimatorUpdateMode.UnscaledTime )
            {
                ani.updateMode = AnimatorUpdateMode.UnscaledTime;
            }
        }
        else
        {
            if ( ani.updateMode != AnimatorUpdateMode.Normal )
            {
               ani.updateMode = AnimatorUpdateMode.Normal;
            }
        }
	}
}
