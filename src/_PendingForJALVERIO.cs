// Members of first-commit classes that other issues bring into the build (TelnoNex), as far as JALVERIO,
// the widgets it uses and ResMgr call them. The issue that brings the real class in deletes its part here
// (and the TelnoNex part in _PendingForNet.cs).
using UnityEngine;

public partial class TelnoNex
{
    public static bool IsiPhoneX() { return false; }
    public static int IPhoneXAdaptHeight() { return 60; }
    public static string GetDragonModelName(int id, int form_stage) { return "dragon_" + id + "_" + form_stage; }

    // "[val]"
    public static string AddParam(object val)
    {
        return val == null ? string.Empty : "[" + val.ToString() + "]";
    }

    // Device grade for ResMgr; the real ones also grade iPhones, iPads and iPods by model.
    public static bool IsLowProfileDevice()
    {
        return Application.platform == RuntimePlatform.Android && (SystemInfo.graphicsMemorySize < 1024 || SystemInfo.processorFrequency <= 1500 || SystemInfo.systemMemorySize <= 2000);
    }

    public static bool IsMediumProfileDevice()
    {
        return Application.platform == RuntimePlatform.Android && !IsHighProfileDevice() && !IsLowProfileDevice();
    }

    public static bool IsHighProfileDevice()
    {
        return Application.platform == RuntimePlatform.Android && SystemInfo.processorFrequency > 2200 && SystemInfo.systemMemorySize > 3000 && SystemInfo.graphicsMemorySize >= 1024;
    }

    // "name[p1][p2]" -> "name"
    public static void RemoveParamList(Transform trans)
    {
        string name = trans.name;
        int index = name.IndexOf('[');
        int last = name.LastIndexOf(']');
        if (index >= 0 && last > index)
        {
            trans.name = name.Remove(index, last - index + 1);
        }
    }
}
