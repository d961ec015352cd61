/*
 * Serializes a control's common fields: type, index and x/y position read from the RoboComponent.
 * Subclasses pass in their own ControlXml subclass to extend it.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ControlData : MonoBehaviour {

	public string type;

	protected RoboComponent component;

	protected virtual void Awake() {
		component = GetComponent<RoboComponent>();
	}

	public virtual ControlXml CreateControlXml(ControlXml xml = null) {
		if (xml == null) {
			xml = new ControlXml();
		}

		xml.type = type;
		xml.index = component.index;
		xml.x = component.x;
		xml.y = component.y;

		return xml;
	}

	public virtual void ReadControlXml(ControlXml xml) {

	}
}
