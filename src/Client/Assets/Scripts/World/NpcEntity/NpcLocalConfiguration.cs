/*
 * Holds the client's own NPC settings, which NpcMgr.Init passes with the game-data settings to
 * NpcConfiguration.SetNpcConfiguration; NpcMgr then reads them back through
 * NpcConfiguration.GetConfiguration. Being Serializable, Unity can fill it from serialized data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The client's own NPC settings: flight shape and speeds, animation and sound names.
[Serializable]
public class NpcLocalConfiguration
{
    public float DragonFlySpeed;
    public List<float> DragonFlySpeedList;
    public int FlyHeight;
    /// <summary>
    /// Points per Bezier leg in NpcMgr.GenerateCurve, counted after the start and ending on the end
    /// point; below 1 counts as 1, so 4 gives t = 0.25, 0.5, 0.75 and 1.
    /// </summary>
    public int DragonFlyBezierPoint;
    public int DragonNeedWavePoint;
    public int DragonNeedTurnSlowPoint;
    /// <summary>
    /// Full width of the area around the scene centre where a middle flight leg ends: RandomIn
    /// halves it, so 40 gives an x offset from -20 to 20.
    /// </summary>
    public int DragonFlyAreaX;
    public int DragonFlyAreaZ;
    /// <summary>
    /// Full width of the spread around a leg's middle for its control point, halved the same way.
    /// </summary>
    public int DragonFlyControlAreaX;
    public int DragonFlyControlAreaZ;
    public bool DragonCanFlyToLockBlock;
    public Vector3 DragonFlyAriseOffset;
    public Vector3 DragonFlyLandOffset;
    public Vector3 DragonMarchReturnFlyOffset;
    public float DragonAriseLandHigh;
    public float DragonTurnSlowFlyAnimSpeed;
    public float DragonNormalFlyAnimSpeed;
    public List<int> DragonFlyAnimPoint;
    public float DragonFlyGapTime;

    public string DragonNpcIdleAnimName;
    public string DragonNpcWalkAnimName;
    public string DragonNpcFlyAnimName;
    public string DragonNpcFlyUpAnimName;
    public string DragonNpcFlyDownAnimName;
    public string DragonNpcSleepAnimName;
    public string DragonNpcClickShowAnimName;
    public string DragonNpcSpecialAnimName;

    public string DragonClickSoundName;
    public string HumanClickSoundName;
    public float DragonClickSoundPlayDelay;

    public string HumanNpcIdleAnimName;
    public string HumanNpcWalkAnimName;
    public string HumanNpcClickAnimName;
    public string HumanNpcSpecial1AnimName;
    public string HumanNpcSpecial2AnimName;

    public float DragonTurnAroundFlySpeed;
    public float DragonTurnAroundFlyTime;
}
