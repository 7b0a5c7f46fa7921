// Stand-in for the Highlighting System plug-in's HighlightableObject (plug-in not available): it keeps the highlight state, nothing is drawn.
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    public enum Mode { Off, Constant, Flashing }

    public Mode mode { get; private set; }
    public Color color { get; private set; }
    public Color flashColor { get; private set; }
    public float flashFrequency { get; private set; }

    // The plug-in re-reads the renderers' materials here; nothing is drawn in this stand-in.
    public void ReinitMaterials()
    {
    }

    public void ConstantOn(Color c)
    {
        mode = Mode.Constant;
        color = c;
    }

    public void FlashingOn(Color c1, Color c2, float freq)
    {
        mode = Mode.Flashing;
        color = c1;
        flashColor = c2;
        flashFrequency = freq;
    }

    public void Off()
    {
        mode = Mode.Off;
    }
}
