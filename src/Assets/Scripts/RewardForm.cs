/*
 * A Unity component that carries one public Reward value for other code.
 */
using UnityEngine;

public class RewardForm : MonoBehaviour {
    public Reward m_reward;   
}
