/*
 * Gives a button a scale pulse driven by an Animator. Awake instantiates an animator prefab as a
 * child of the button, LateUpdate copies that child's animated x/y scale onto the button every
 * frame, and a press restarts the pulse state.
 */
using UnityEngine;

public class ButtonAnimator : MonoBehaviour
{
	private const string ANIMATOR_PATH = "prefab/ui/button_animator";
	private const string BUTTON_ON_STATE_NAME = "button_animation_on";
	private const string BUTTON_IDLE_STATE_NAME = "idle";
	
	private Animator m_animator;
	private Transform m_button_trans;
	
	void Awake()
	{
		OnClickHandle button = this.GetComponent<OnClickHandle>();
		// Without an OnClickHandle or the animator prefab the component logs an error and removes
		// itself.
		if(button == null)
		{
			Debug.LogError("ButtonAnimator awake can't find OnClickHandle");
			GameObject.Destroy(this);
			return;
		}
		m_button_trans = button.transform;
		GameObject animator_prefab = Resources.Load<GameObject>(ANIMATOR_PATH);
		if(animator_prefab == null)
		{
			Debug.LogError("ButtonAnimator awake can't find animator prefab");
			GameObject.Destroy(this);
			return;
		}
		GameObject animator_obj = GameObject.Instantiate(animator_prefab) as GameObject;
		animator_obj.name = "button_animator";
		animator_obj.transform.parent = m_button_trans;
		animator_obj.transform.localScale = Vector3.one;
		animator_obj.transform.localRotation = Quaternion.identity;
		animator_obj.transform.localPosition = Vector3.zero;
		// Passes the button's layer and the new child's transform to JALVERIO.SetLayer.
		JALVERIO.SetLayer(m_button_trans.gameObject.layer, animator_obj.transform);
		m_animator = animator_obj.GetComponent<Animator>();
	}
	
	void OnDisable()
	{
	}
	
	void LateUpdate()
	{
		//该物体目的是缩放,所以位移以及型转不影响该物体
		Vector3 self_scale = this.m_animator.transform.localScale;
		// The button's own z scale is kept; running in LateUpdate applies the animator's scale for
		// the current frame.
		this.m_button_trans.localScale = new Vector3(self_scale.x, self_scale.y, this.m_button_trans.localScale.z);
	}
	
	private void OnPress(bool is_pressed)
	{
		if (is_pressed)
		{
			// Layer 0 from normalized time 0, so each press restarts the pulse; a release does
			// nothing.
			m_animator.Play(BUTTON_ON_STATE_NAME,0,0);
		}
	}
}
