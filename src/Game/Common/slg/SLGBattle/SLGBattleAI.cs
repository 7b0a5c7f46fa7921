/*
 * Serves as the base for the SLG battle AIs, as a state machine driven from outside. Setting State
 * first runs the matching ToState hook, then stores the state; every frame Update calls the
 * matching State hook for the stored state, unless paused. Subclasses override those hooks and set
 * m_state_can_finish for the scene to read. Winner and facing follow from which side the AI is on
 * and which side won; ResetToBeginning returns it to Uninit for a replay.
 */
using System;
using System.Collections;
using UnityEngine;

// Base of the SLG battle AIs (wall, troop groups, cards): the scene manager sets State, the AI runs its
// State<X>() every frame unless paused and reports StateCanFinish.
public class SLGBattleAI : MonoBehaviour
{
    /// <summary>
    /// Starts as Uninit, for which Update runs no hook until State is set.
    /// </summary>
    protected SLGBattleSceneState m_state = SLGBattleSceneState.Uninit;
    protected bool m_state_can_finish;
    protected bool m_is_attacker;
    /// <summary>
    /// Recomputed by both the IsAttacker and AttackerWin setters, so either may be set first: an
    /// attacker whose side lost has it false.
    /// </summary>
    protected bool m_is_winner;

    private bool m_attacker_win;
    private bool m_pause;
    private Vector3 m_attacker_face_vector;

    public bool StateCanFinish
    {
        get { return m_state_can_finish; }
    }

    public bool Pause
    {
        get { return m_pause; }
        // Calls OnPause on every set, even when the value does not change.
        set
        {
            m_pause = value;
            OnPause(value);
        }
    }

    // The transition runs while m_state still holds the old state.
    public SLGBattleSceneState State
    {
        get { return m_state; }
        // Values not listed, Uninit among them, run ToStateUninit; setting the current state again
        // runs its transition again.
        set
        {
            switch (value)
            {
                case SLGBattleSceneState.Ready: ToStateReady(); break;
                case SLGBattleSceneState.BeforeWallFall: ToStateBeforeWallFall(); break;
                case SLGBattleSceneState.AfterWallFall: ToStateAfterWallFall(); break;
                case SLGBattleSceneState.Retreat: ToStateRetreat(); break;
                case SLGBattleSceneState.CaptureGeneral: ToStateCaptureGeneral(); break;
                case SLGBattleSceneState.Over: ToStateOver(); break;
                default: ToStateUninit(); break;
            }
            m_state = value;
        }
    }

    public bool IsAttacker
    {
        get { return m_is_attacker; }
        set
        {
            m_is_attacker = value;
            m_is_winner = m_is_attacker == m_attacker_win;
        }
    }

    public bool AttackerWin
    {
        set
        {
            m_attacker_win = value;
            m_is_winner = m_is_attacker == m_attacker_win;
        }
    }

    public Vector3 AttackerFaceVector
    {
        set { m_attacker_face_vector = value; }
    }

    public Vector3 FaceVector
    {
        // The defender faces the opposite way, so both sides take their facing from the one
        // attacker vector.
        get { return m_is_attacker ? m_attacker_face_vector : -m_attacker_face_vector; }
    }

    protected virtual void Update()
    {
        if (m_pause)
        {
            return;
        }
        switch (m_state)
        {
            case SLGBattleSceneState.Ready: StateReady(); break;
            case SLGBattleSceneState.BeforeWallFall: StateBeforeWallFall(); break;
            case SLGBattleSceneState.AfterWallFall: StateAfterWallFall(); break;
            case SLGBattleSceneState.Retreat: StateRetreat(); break;
            case SLGBattleSceneState.CaptureGeneral: StateCaptureGeneral(); break;
            case SLGBattleSceneState.Over: StateOver(); break;
        }
    }

    // Back to before Ready for a replay (the scene sets Ready again).
    public virtual void ResetToBeginning()
    {
        // Stops every coroutine on this object, so a pending DelayTime callback never fires;
        // m_state is set directly, so ToStateUninit does not run.
        StopAllCoroutines();
        m_pause = false;
        m_state = SLGBattleSceneState.Uninit;
        m_state_can_finish = false;
    }

    // The battle is left: let go of what the AI holds outside its objects.
    public virtual void Clear()
    {
    }

    protected virtual void OnPause(bool pause)
    {
    }

    protected virtual void StateReady() { }
    protected virtual void StateBeforeWallFall() { }
    protected virtual void StateAfterWallFall() { }
    protected virtual void StateRetreat() { }
    protected virtual void StateCaptureGeneral() { }
    protected virtual void StateOver() { }

    protected virtual void ToStateUninit() { }
    protected virtual void ToStateReady() { }
    protected virtual void ToStateBeforeWallFall() { }
    protected virtual void ToStateAfterWallFall() { }
    protected virtual void ToStateRetreat() { }
    protected virtual void ToStateCaptureGeneral() { }
    protected virtual void ToStateOver() { }

    /// <summary>
    /// Meant for StartCoroutine: it waits time seconds, then calls the callback with param when one
    /// is given.
    /// </summary>
    protected IEnumerator DelayTime(float time, Action<Hashtable> callback, Hashtable param)
    {
        yield return new WaitForSeconds(time);
        if (callback != null)
        {
            callback(param);
        }
    }
}
