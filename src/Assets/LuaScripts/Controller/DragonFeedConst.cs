/*
 * Holds the level-up effect name used by DragonFeedCtl and a static offset vector.
 */
using UnityEngine;

public class DragonFeedConst
{
	public const string DragonLevelUpEffect = "eff_longweiyangshengji";

	public static Vector3 LeanOffSet = new Vector3 (0, 0, -0.25F);
}
