/*
 * Builds a "plugin:action" string; a null or empty action is logged and replaced by empty, giving
 * "plugin:".
 */
using UnityEngine;




public class MsgHelper

{

	public static string Action(string plugin, string action)

	{

		if (string.IsNullOrEmpty (action))

		{

			Debuger.LogError("MsgHelper.Event action null.");

			action = string.Empty;

		}



		return plugin + ":" + action;

	}

}
