using UnityEngine;

// Keeps the particle systems under its object running in real time while the game time is slowed or stopped.
public class ParticleIgnoreTimeScale : MonoBehaviour
{
    void Update()
    {
        Step(gameObject, Time.unscaledDeltaTime - Time.deltaTime);
    }

    // Moves the playing systems under root on by time on top of the game time they run with.
    internal static void Step(GameObject root, float time)
    {
        ParticleSystem[] systems = root.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i].isPlaying && time != 0f)
            {
                systems[i].Simulate(time, false, false);
                systems[i].Play(false);
            }
        }
    }
}
