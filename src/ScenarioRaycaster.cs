/*
 * Runs the normal UI graphic raycast, then drops each hit whose object the optional filter
 * rejects; with no filter set, all hits stay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// CUSTOM. Just a raycaster with the filter
/// </summary>
public class ScenarioRaycaster : GraphicRaycaster
{
	public Func<GameObject, PointerEventData, bool> filter;

	public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
	{
		base.Raycast(eventData, resultAppendList);
		if (filter != null)
		{
			resultAppendList.RemoveAll(x => !filter(x.gameObject, eventData));
		}
	}
}
