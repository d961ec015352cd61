/*
 * Holds the colour, blink count, frequency and random flag of a blinking LED block, and mirrors
 * the colour and count on its UI. It hands these settings to the robot either as the first LED
 * entry of a state service or as a SetLed call in a state machine action. Reading BlinkActionXml
 * goes through the properties, so the UI refreshes on load.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class BlinkDataHolder : DataHolder
{
	public Graphic colorGraphic;

	private Color color_ = Color.white;
	public Color color
	{
		get { return color_; }
		set {
			color_ = value;
			colorGraphic.color = color_;
		}
	}

	private int times_ = 1;
	public int times
	{
		get { return times_; }
		set {
			times_ = value;
			// Counts of 11 and up show as ∞, the same cut RefreshService uses when it picks the
			// mode.
			timesText.text = times_ < 11 ? times_.ToString() : "∞";
		}
	}

	public Text timesText;

	private int frequency_ = 1;
	public int frequency
	{
		get { return frequency_; }
		set {
			frequency_ = value;
		}
	}

	public bool random = false;

	public override void RefreshService(StateService service)
	{
        var leds = service.Leds;
        leds[0].red = (byte)(255 * color.r);
        leds[0].green = (byte)(255 * color.g);
        leds[0].blue = (byte)(255 * color.b);
        // Above 10 it writes mode 255 with zero blinks; otherwise it writes mode 0 with the count,
        // so times 3 writes blinks 3.
        leds[0].mode = (byte)((times > 10) ? 255 : 0);
        leds[0].blinks = (byte)((times > 10) ? 0 : times);
        service.Leds = leds;
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			float brightness = 255;

			// With random set, a new hue at full saturation and value is drawn on each run of the
			// action.
			Color color = (random) ? UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f) : this.color;
			// The fifth argument is 1000 / frequency in integer division, so frequency 3 gives
			// 333.
			RoboInterface.Robo_1_1_SetLed (id, this.action.elementNumber,
				(byte)(color.r * brightness),
				(byte)(color.g * brightness),
				(byte)(color.b * brightness),
				1000 / this.frequency,
				this.times
			);
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new BlinkActionXml {
			type = action.type,
			index = action.elementNumber,
			red = color.r,
			green = color.g,
			blue = color.b,
			times = times,
			frequency = frequency,
			random = random
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		var bxml = (BlinkActionXml)xml;

		color = new Color (bxml.red, bxml.green, bxml.blue);
		times = bxml.times;
		frequency = bxml.frequency;
		random = bxml.random;
	}

	public class BlinkActionXml : ActionXml
	{
		[XmlAttribute("red")]
		public float red;
		[XmlAttribute("green")]
		public float green;
		[XmlAttribute("blue")]
		public float blue;
		[XmlAttribute("times")]
		public int times;
		[XmlAttribute("frequency")]
		public int frequency;
		[XmlAttribute("random")]
		public bool random;
	}
}
