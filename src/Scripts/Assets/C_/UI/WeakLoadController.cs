/*
 * Stands in for a UIButton that a UI rebuild may replace. Assigning button records its name
 * without the bracketed part and its world position, then hides it. Each LateUpdate, once that
 * button is active again, every UIButton is searched for one with the same stripped name within
 * 0.01 on each axis. On a match, this object moves there and hides and follows the new button;
 * otherwise it destroys itself. Disabling destroys it, and destruction reactivates whichever
 * button it last tracked.
 */
using UnityEngine;
 
// 这个脚本用于处理游戏过程中重建当前UI的问题
public class WeakLoadController : MonoBehaviour
{
	private Transform mButton;
	private string mButtonName;
	private Vector3 mButtonPosition;
	
	public Transform button { get{ return mButton; } set{ mButton = value; mButtonName = RemoveParamList(mButton.name); mButtonPosition = mButton.position; JALVERIO.SetActive(false, mButton, null);} }
	
	void LateUpdate()
	{
		if(JALVERIO.GetActive(mButton, null))
		{
			Transform replacedButton = FindReplacedButton();
			
			if(replacedButton != null)
			{
				transform.position = replacedButton.transform.position;
				JALVERIO.SetActive(false, replacedButton.transform, null);
				mButton = replacedButton.transform;
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
	
	void OnDisable()
	{
		Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		JALVERIO.SetActive(true, mButton, null);
	}
	
	private Transform FindReplacedButton()
	{
		UIButton[] buttons = FindObjectsOfType<UIButton>();

		foreach(UIButton button in buttons)
		{
			if(mButtonName.Equals(RemoveParamList(button.transform.name)) && VectorEqual(mButtonPosition, button.transform.position))
			{
				return button.transform;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Removes everything from the first '[' through the last ']', so "Btn[2]x" becomes "Btnx"; a
	/// name without brackets is returned unchanged.
	/// </summary>
	private string RemoveParamList(string name)
	{
		int leftParenthesis = name.IndexOf('[');
		int rightParenthesis = name.LastIndexOf(']');

		if(rightParenthesis > leftParenthesis)
		{
			name = name.Remove(leftParenthesis, rightParenthesis - leftParenthesis + 1);
		}
		
		return name;
	}
	
	private bool VectorEqual(Vector3 a, Vector3 b)
	{
		return Mathf.Abs(a.x - b.x) <= 0.01f && Mathf.Abs(a.y - b.y) <= 0.01f && Mathf.Abs(a.z - b.z) <= 0.01f;
	}
}
