using UnityEngine;

// Put on particle systems that play on unscaled time; low devices and the summoner's pauses switch it off.
public class ParticleSystemUnscaledTime : MonoBehaviour
{
}
