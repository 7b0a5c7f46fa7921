/*
 * Moves a food object and sorts it relative to a slanted line defined by LeanColliderOrigin and
 * LeanColliderDir. Setting Released calls JALVERIO.SetLayer with eModalLayer at once if the object
 * is not behind that line; otherwise Update waits until it leaves and then calls it once. RunAfter
 * starts a coroutine that pulls the object toward a target, replacing any pull already running,
 * and StopRunAfter cancels it.
 */
using UnityEngine;

public class DragonFoodCtl : MonoBehaviour
{
    private bool m_released = false;
    private bool is_running_after = false;
    Coroutine m_run_after_coroutine;

    public Vector3 LeanColliderOrigin { get; set; }
    public Vector3 LeanColliderDir { get; set; }

    /// <summary>
    /// Starts true and becomes false only when release happens behind the line, so Update does
    /// nothing for objects released in the open.
    /// </summary>
    private bool m_over_lean_collider = true;

    public bool Released
    {
        get
        {
            return m_released;
        }
        set
        {
            if (IsUnderLeanCollider(transform.position))
            {
                m_over_lean_collider = false;
            }
            else
            {
                JALVERIO.SetLayer(JALVERIO.SortLayeyArray.eModalLayer, transform);
            }

            m_released = true;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        if (!Released)
        {
            return;
        }

        if (!m_over_lean_collider && !IsUnderLeanCollider(transform.position))
        {
            m_over_lean_collider = true;
            JALVERIO.SetLayer(JALVERIO.SortLayeyArray.eModalLayer, transform);
        }
    }

    public void RunAfter(Transform target, float duration)
    {
        is_running_after = true;
        // Stopping the previous coroutine first stops two pulls from moving the same transform in
        // the same frame.
        if (m_run_after_coroutine != null)
        {
            StopCoroutine(m_run_after_coroutine);
        }
        m_run_after_coroutine = StartCoroutine(RunAfterCoroutine(target, duration));
    }

    public void StopRunAfter()
    {
        is_running_after = false;
        if (m_run_after_coroutine != null)
        {
            StopCoroutine(m_run_after_coroutine);
            m_run_after_coroutine = null;
        }
    }

    System.Collections.IEnumerator RunAfterCoroutine(Transform target, float duration)
    {
        float begin_time = Time.time;
        float elapse_time = 0;
        while (elapse_time <= duration)
        {
            // Lerp starts from the current position, not the start point, so each frame closes a
            // growing share of the remaining gap: with duration 1, at 0.5 s it moves halfway from
            // wherever it is. On the first frame the fraction is 0, so it does not move.
            Vector3 pos = Vector3.Lerp(this.transform.position, target.position, elapse_time / duration);
            this.transform.position = pos;
            yield return null;
            elapse_time = Time.time - begin_time;
        }

        is_running_after = false;
        m_run_after_coroutine = null;
    }

    bool IsUnderLeanCollider(Vector3 point)
    {
        // Finds the point on the line at the same height: with direction (0,1,1) and point y 2, t
        // is 2 and the line's z there is origin.z + offset.z + 2.
        float t = point.y / LeanColliderDir.y;
        Vector3 pos = LeanColliderOrigin + DragonFeedConst.LeanOffSet + LeanColliderDir * t;
        if (point.z >= pos.z)
        {
            return true;
        }
        return false;
    }
}
