using UnityEngine;

// Put on effects whose particles run on real time; low devices switch it off (ResMgr, TelnoNex.SetLowProfile).
public class ParticleIgnoreTimeScale : MonoBehaviour
{
}
