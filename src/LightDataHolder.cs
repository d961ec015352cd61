/*
 * Holds the colour, brightness, time and random flag of a steady LED block. The icon shows the
 * colour scaled by brightness, and RefreshService writes the unscaled colour as an LED entry with
 * mode and blinks at 0. The action sends the scaled colour with the time in milliseconds, and
 * reading XML goes through the properties so the icon refreshes.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class LightDataHolder : DataHolder
{
	public Graphic colorGraphic;

	private Color color_ = Color.white;
	public Color color
	{
		get { return color_; }
		set {
			color_ = value;
			UpdateIcon ();
		}
	}

	private int brightness_ = 100;
	public int brightness
	{
		get { return brightness_; }
		set {
			brightness_ = value;
			UpdateIcon ();
		}
	}
	private void UpdateIcon()
	{
		// Brightness is a percentage, so 50 halves each channel and white shows as mid grey; alpha
		// is left alone.
		float bri = brightness_ / 100.0f;
		Color brightnessColor = color_;
		brightnessColor.r *= bri;
		brightnessColor.g *= bri;
		brightnessColor.b *= bri;
		colorGraphic.color = brightnessColor;
	}

	private int time_ = 1;
	public int time
	{
		get { return time_; }
		set { time_ = value; }
	}

	public bool random = false;

	public override void RefreshService(StateService service)
	{
        var leds = service.Leds;
        // The service gets the colour at full strength; brightness scales only the icon and the
        // action.
        leds[0].red = (byte)(255 * color.r);
        leds[0].green = (byte)(255 * color.g);
        leds[0].blue = (byte)(255 * color.b);
        leds[0].mode = 0;
        leds[0].blinks = 0;
        service.Leds = leds;
  	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			// Brightness 100 gives 255 for a full channel, while 50 gives 127.5, which the byte
			// casts below truncate to 127.
			float brightness = (255 * brightness_ / 100.0f);

			Color color = (random) ? UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f) : this.color;
			// time is in seconds and goes out multiplied by 1000, with 0 as the last argument.
			RoboInterface.Robo_1_1_SetLed (id, this.action.elementNumber,
				(byte)(color.r * brightness),
				(byte)(color.g * brightness),
				(byte)(color.b * brightness),
				time_ * 1000,
				0
			);
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new LightActionXml {
			index = action.elementNumber,
			type = action.type,
			red = color.r,
			green = color.g,
			blue = color.b,
			brightness = brightness,
			time = time,
			random = random
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		var lxml = (LightActionXml)xml;

		color = new Color (lxml.red, lxml.green, lxml.blue);
		brightness = lxml.brightness;
		time = lxml.time;
		random = lxml.random;
	}

	public class LightActionXml : ActionXml
	{
		[XmlAttribute("red")]
		public float red;
		[XmlAttribute("green")]
		public float green;
		[XmlAttribute("blue")]
		public float blue;
		[XmlAttribute("brightness")]
		public int brightness;
		[XmlAttribute("time")]
		public int time;
		[XmlAttribute("random")]
		public bool random;
	}
}
