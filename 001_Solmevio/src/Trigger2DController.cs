/*
 * Forwards 2D trigger enter and exit events to the assigned callbacks, only for colliders whose
 * tag is in validTags. An empty list lets every collider through, and an unset callback is
 * skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trigger2DController : MonoBehaviour
{
	public List<String> validTags = new List<String>();
	public OnTriggerEnterDelegate onTriggerEnterCallback;
	public OnTriggerExitDelegate onTriggerExitCallback;

	public delegate void OnTriggerEnterDelegate(Collider2D pOther);
	public delegate void OnTriggerExitDelegate(Collider2D pOther);

	private Single time;

	private void OnTriggerEnter2D(Collider2D pOther)
	{
		if (validTags.Count == 0 || validTags.Contains(pOther.tag))
		{
			if (onTriggerEnterCallback != null)
			{
				onTriggerEnterCallback(pOther);
			}
		}
	}
	
	private void OnTriggerExit2D(Collider2D pOther)
	{
		if (validTags.Count == 0 || validTags.Contains(pOther.tag))
		{
			if (onTriggerExitCallback != null)
			{
				onTriggerExitCallback(pOther);
			}
		}
	}
}
