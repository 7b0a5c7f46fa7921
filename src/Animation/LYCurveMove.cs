/*
 * Moves this object along a Bézier curve built from control points over a set duration. Begin
 * stores the points and calls Init, which precomputes evenly spaced samples of the curve. Each
 * frame, Update passes the elapsed real time through a shared easing curve, picks a sample and
 * places the transform on it. At the last sample it fires the end callback. Stop pauses motion by
 * clearing the init flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LYCurveMove : MonoBehaviour
{
    List<Vector3> point = new List<Vector3>();

	Vector3[]	m_poss;
	bool		m_init;
	float		m_duration;
	float		m_begin_time;

    int point_num;

    Action m_end_callback;

    /// <summary>
    /// Static, so every instance shares it; it is read from the TweenPosition curve of a loaded
    /// effect object.
    /// </summary>
    static AnimationCurve m_curve;

    void Init()
	{
		point = new List<Vector3>();
        // Example: duration 1.5 gives (int)150 * 2 = 300 samples, spaced by v = i / 299 from 0 to
        // 1.
        point_num = (int)(100 * m_duration) * 2;
        for (int i = 0; i < point_num; i ++)
		{
            float v = (float)i / (float)(point_num - 1);
            Vector3 pos = GetStackPos(v);
			point.Add(pos);
		}
		m_init = true;
		m_begin_time = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Evaluates the curve by repeated pairwise lerps on a copy of m_poss. Each pass drops one
	/// point, so n - 2 passes leave two, and a final lerp gives the result. With three points at
	/// 0.5 this returns the midpoint of the two edge midpoints.
	/// </summary>
	Vector3 GetStackPos(float lerp)
	{
		int poss_num = m_poss.Length;
		Vector3[] temp_points = new Vector3[poss_num];
		Array.Copy(m_poss, temp_points, poss_num);

		for (int j = 0; j < poss_num - 2; j ++)
		{
			temp_points = GetLerpStackPoss(temp_points, lerp);
		}
		return Vector3.Lerp(temp_points[0], temp_points[1], lerp);
	}

	Vector3[] GetLerpStackPoss(Vector3[] from_pos, float lerp)
	{
		Vector3[] ret = new Vector3[from_pos.Length - 1];

		for (int i = 0; i < from_pos.Length - 1; i ++)
		{
			ret[i] = Vector3.Lerp(from_pos[i], from_pos[i + 1], lerp);
		}

		return ret;
	}

	public void Begin(Vector3[] poss, float duration, Action callback = null)
	{
		// At least two points are needed because GetStackPos always lerps between indices 0 and 1.
		if (poss.Length < 2)
		{
			Debug.LogError("point not enough, can't start!!!!!!!!");
			return;
		}

		m_poss		= poss;
		m_duration	= duration;
        m_end_callback = callback;

        Init();
    }

    public void Stop()
	{
		m_init = false;
	}

	void Update()
	{
		if (m_init)
		{
			if (m_curve == null)
			{
                ResMgr.SetWhiteList("Effect", "ui_effect/curve_move_cuver", true);
				Action<object, Transform> callback = (param, obj) =>
                {
                    m_curve = obj.GetComponent<TweenPosition>().animationCurve;
                    Destroy(obj.gameObject);
                };
                ResMgr.LoadEffect("UI_Effect/curve_move_cuver", callback, 
				                  null, this.transform.gameObject);
			}
            
			// With 300 samples, an eased value of 0.5 gives index 150.
			int cur_index = (int)(m_curve.Evaluate((Time.realtimeSinceStartup - m_begin_time) / m_duration) * point_num);
            if (cur_index >= point_num - 1)
			{
                // The flag is cleared before the callback runs, so the callback fires once and can
                // safely call Begin again.
                m_init = false;
                this.transform.position = point[point_num - 1];
                if (m_end_callback != null)
                {
                    m_end_callback();
                }

                return;
			}
            this.transform.position = point[cur_index];
		}
	}
}
