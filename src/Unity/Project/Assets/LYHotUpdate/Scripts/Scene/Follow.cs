using UnityEngine;

// Keeps this object on the target's position (an effect following the dragon's head).
public class Follow : MonoBehaviour
{
    public Transform Target;

    void LateUpdate()
    {
        if (Target)
        {
            transform.position = Target.position;
        }
    }
}
