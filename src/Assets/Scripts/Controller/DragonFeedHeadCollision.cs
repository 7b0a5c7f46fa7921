/*
 * DragonFeedCtl.Init adds this to the head trigger collider. On trigger enter and on every stay
 * frame, a collider whose name ends in "_food" makes it broadcast that collider's rigidbody
 * transform under the key "food".
 */
using System;
using UnityEngine;
using System.Collections;

public class DragonFeedHeadCollision : MonoBehaviour
{
	void Start ()
	{

	}
	
	void Update ()
	{
	
	}

	public void OnTriggerEnter(Collider collider)
	{
		NotifyDragonCollisonWithFood(collider);
	}

	public void OnTriggerStay(Collider collider)
	{
		NotifyDragonCollisonWithFood(collider);
	}

	private void NotifyDragonCollisonWithFood(Collider collider)
	{
		if (IsFood(collider.name))
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("food", collider.attachedRigidbody.transform);
			MsgManager.Broadcast(MsgHelper.Action("DragonFeed", "action_dragon_collison_with_food"), hashtable);
		}
	}

	private bool IsFood(string name)
	{
		return name.EndsWith("_food");
	}
}
