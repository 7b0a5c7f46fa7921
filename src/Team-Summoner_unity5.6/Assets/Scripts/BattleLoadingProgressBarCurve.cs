/*
 * Holds only an AnimationCurve that is edited in the inspector; the class has no behaviour of its
 * own.
 */
using UnityEngine;

public class BattleLoadingProgressBarCurve : MonoBehaviour
{
    public AnimationCurve animation_curve = new AnimationCurve();
}
