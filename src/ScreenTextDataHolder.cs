/*
 * Holds the text, rotation, repeat and rate of a text block on the LED screen and sends them in
 * two calls when its action runs. All four settings round-trip through ScreenTextActionXml.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class ScreenTextDataHolder : DataHolder
{
	public int rotation;
	public string text;
	
	private int repeat_ = 1;
	public int repeat
	{
		get { return repeat_; }
		set { repeat_ = value; }
	}
	public int rate = 1;

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			// ASCII encoding turns any character outside ASCII into '?'. A text never typed is sent empty.
			byte[] bytes = Encoding.ASCII.GetBytes (text ?? "");
			// The same bytes go to both calls in this order, the first with the display settings
			// and the second on its own.
			RoboInterface.Robo_1_1_SetLedScreenText1 (id, this.action.elementNumber, rotation, repeat, rate, bytes);
			RoboInterface.Robo_1_1_SetLedScreenText2 (bytes);
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new ScreenTextActionXml {
			type = action.type,
			index = action.elementNumber,
			repeat = repeat,
			rate = rate,
			rotation = rotation,
			text = text
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		ScreenTextActionXml txml = (ScreenTextActionXml)xml;
		repeat = txml.repeat;
		rate = txml.rate;
		rotation = txml.rotation;
		// A text attribute missing from the XML leaves text null, which the action then sends as
		// empty.
		text = txml.text;
	}

	public class ScreenTextActionXml : ActionXml
	{
		[XmlAttribute("repeat")]
		public int repeat;
		[XmlAttribute("rate")]
		public int rate;
		[XmlAttribute("rotation")]
		public int rotation;
		[XmlAttribute("text")]
		public string text;
	}
}
