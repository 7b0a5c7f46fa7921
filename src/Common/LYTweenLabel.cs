/*
 * Animates a UILabel's text and scale through coroutines. ShowTween runs on enable and steps
 * through tweenParams, setting each text and scaling over its show time, then runs onFinished.
 * TweenNum instead counts through integers, picking the shown number by elapsed time, and removes
 * this component when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(UILabel))]
public class LYTweenLabel : MonoBehaviour
{
	private UILabel mLabel;
	
	public List<TweenParam> tweenParams = new List<TweenParam>();
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	
	private float m_show_time;
	private float m_scale = 1;

	private void Awake()
	{
		mLabel = GetComponent<UILabel>();
	}
	
	private void OnEnable()
	{
		this.StartCoroutine("ShowTween");
	}

	public void SetOnFinished(EventDelegate.Callback del) 
	{ 
		EventDelegate.Set(onFinished, del);
	}

	private void EndShowTween()
	{
		StopCoroutine("ShowTween");
	}

	private void FinishShowTween()
	{
		EventDelegate.Execute(onFinished);
	}
	
	private IEnumerator ShowTween()
	{
		transform.localScale = Vector3.one;
		for (int i = 0, imax = tweenParams.Count; i < imax; i++)
		{
			TweenParam param = tweenParams[i];
			TweenScale.Begin(gameObject, param.showTime, Vector3.one * param.scale);
			
			mLabel.text = param.text;
			yield return new WaitForSeconds(param.showTime);
		}

		FinishShowTween();
	}


	/// <summary>
	/// Reuses or adds the component, replaces the steps with a single one, and calls Awake and
	/// OnEnable directly to cache the label and restart ShowTween.
	/// </summary>
	public static void Begin(GameObject obj, string text, float scale, float show_time)
	{
        LYTweenLabel tween = obj.GetComponent<LYTweenLabel>();
        if (tween == null)
        {
            tween = obj.AddComponent<LYTweenLabel>();
        }

		tween.EndShowTween();
		tween.tweenParams.Clear();

		TweenParam param = new TweenParam();
		param.text = text;
		param.scale = scale;
		param.showTime = show_time;
		tween.tweenParams.Add(param);

		tween.Awake();
		tween.OnEnable();
	}

	//以动画的形式，逐渐变化数字(数字增长从from_num-> to_num)
	public void TweenNum(GameObject obj
	                     	, int from_num, int to_num
	                     	, float scale, float show_time)
	{
		EndShowTween();
		StopCoroutine("RealTweenNum");
		m_scale = scale;

		tweenParams.Clear();
		// The range is inclusive. If from_num is greater than to_num the list is empty, so
		// RealTweenNum only scales up and back.
		for(int i = from_num; i <= to_num; i ++)
		{
			TweenParam param = new TweenParam();
			param.text = i.ToString();
			tweenParams.Add(param);
		}

		StartCoroutine("RealTweenNum", show_time);
	}

	private IEnumerator RealTweenNum(float show_time)
	{
		transform.localScale = Vector3.one;
		TweenScale.Begin(gameObject, 0.25f, Vector3.one * m_scale);
		float start_time = Time.realtimeSinceStartup;

		if(tweenParams.Count > 0)
		{
			for (int i = 0; i < tweenParams.Count;)
			{
				mLabel.text = tweenParams[i].text;
				yield return new WaitForEndOfFrame();
				// The index comes from elapsed time, not from the frame count, so numbers may be
				// skipped. Example: 10 values over 2 s give index floor(1 / 2 * 10) = 5, which is
				// "6", after one second.
				i = Mathf.FloorToInt((Time.realtimeSinceStartup - start_time) / show_time * tweenParams.Count);
			}
			
			// The final value is set after the loop because the loop can exit without showing it.
			mLabel.text = tweenParams[tweenParams.Count - 1].text;
		}
		
		TweenScale.Begin(gameObject, 0.25f, Vector3.one);

		// The component removes itself, so a later Begin or TweenNum adds a fresh one.
		Destroy(this);
	}

	[Serializable]
	public class TweenParam {
		public string text;
		public float scale;
		public float showTime;
	}
}
