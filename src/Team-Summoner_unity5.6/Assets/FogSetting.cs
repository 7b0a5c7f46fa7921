using UnityEngine;

[System.SerializableAttribute]
public struct FogSetting
{
    public bool fog;        // Whether the fog is enabled
    public Color fogColor;   // The color of the fog 
    public float fogDensity;  // The density of the exponential fog 
    public FogMode fogMode; // Fog mode to use 
    public float fogStartDistance;  // Distance where the fog starts 
    public float fogEndDistance;    // Distance where the fog is completely opaque       

    /// <summary>
    /// Writes every field into the global RenderSettings, so the whole scene uses this fog until it
    /// is set again.
    /// </summary>
    public void Apply()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
    }
}
