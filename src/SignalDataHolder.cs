/*
 * Its RefreshService writes nothing, and the other hooks keep the base defaults.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SignalDataHolder : DataHolder
{
	public override void RefreshService(StateService service)
	{
		
	}
}
