/*
 * Turns Animator clip events into broadcast messages. Once RegisterEvent supplies two message
 * keys, each forwarding method sends a table with the animator's hash code and the event name.
 * Events before registration are dropped. CastEnd, Move, GoBack and CatMaximum do nothing.
 */
using System;
using System.Collections;
using UnityEngine;

public class SLGAnimationEvent : MonoBehaviour
{
    string m_msg_key1;
    string m_msg_key2;
    Animator m_animator;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public void RegisterEvent(string msg_key1, string msg_key2)
    {
        this.m_msg_key1 = msg_key1;
        this.m_msg_key2 = msg_key2;
        
    }

    public void PlayCastEffect()
    {
        AnimationEvent("PlayCastEffect");
    }

    public void PlayAttackEffect()
    {
        AnimationEvent("PlayAttackEffect");
    }

    public void Attack()
    {
        AnimationEvent("Attack");
    }

    public void PlayMoveEffect()
    {
        AnimationEvent("PlayMoveEffect");
    }

    public void CastMaximum()
    {
        AnimationEvent("CastMaximum");
    }

    void AnimationEvent(string name)
    {
        if (m_msg_key1 != null && m_msg_key2 != null)
        {
            Hashtable table = new Hashtable();
            // The hash code lets listeners tell which animator fired the event.
            table.Add("animator_id", m_animator.GetHashCode());
            table.Add("event_name", name);
            MsgManager.Broadcast(MsgHelper.Action(m_msg_key1, m_msg_key2), table);
        }
    }

    //公共的事件
    public void CastEnd()
    {
    }

    public void Move()
    {
    }

    public void GoBack()
    {
    }

    public void CatMaximum()
    {
        
    }
}
