// Stand-in for the NativeEditBox plug-in (a native text field over an NGUI input): there is no native field here.
using UnityEngine;

public class NativeEditBox : MonoBehaviour
{
    // The widget the native field was last laid over
    public Transform rectTarget;

    public void SetRectNative(Transform target)
    {
        rectTarget = target;
    }
}
