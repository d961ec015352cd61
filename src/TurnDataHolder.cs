/*
 * Holds a turn action's angle range and speed. It shows the angle or range and a left or right
 * icon, and saves all three as XML attributes. When the action runs, it picks a random angle in
 * the range and sends a drive command sized from it, but only for 2 or 4 motor modules.
 */
using UnityEngine;

using DigitalRuby.Tween;

using System.Xml.Serialization;
using UnityEngine.UI;

public class TurnDataHolder: DataHolder {

	public Text value;
	public Image icon;
	public Sprite left;
	public Sprite right;

	int angle_;
	int angle2_;
	int speed_ = 100;

	public int angle
	{
		get { return angle_; }
		set { angle_ = value; UpdateIcon(); }
	}

	public int angle2
	{
		get { return angle2_; }
		set { angle2_ = value; UpdateIcon(); }
	}

	void UpdateIcon()
	{
		// Equal angles show the magnitude, e.g. -45 and -45 show "45". Otherwise the range is
		// shown as "min:max", e.g. "-90:-45".
		if (angle_ == angle2_)
			value.text = Mathf.Abs(angle_).ToString();
		else
		{
			value.text = Mathf.Min (angle_, angle2_) + ":" + Mathf.Max (angle_, angle2_);
		}
		// A positive sum shows the left sprite; zero or negative shows the right one.
		icon.sprite = angle_ + angle2_ > 0 ? left : right;
	}

	public int speed
	{
		get { return speed_; }
		set { speed_ = value; }
	}
	protected override void Awake()
	{
		base.Awake ();
		// Set through the setters so the label and icon are filled in from the start.
		angle = -45;
		angle2 = -45;
	}

	public override void RefreshService( StateService service )
	{
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action( ( int id ) => {
			int modules = Module.NumberAvailableModulesForType( ModuleType.Motor );
			int ticks = Mathf.Min( angle_, angle2_ );
			// The integer Random.Range excludes its upper bound, hence the +1. For example, -90
			// and -45 give -90 to -45 inclusive.
			ticks += Random.Range( 0, Mathf.Abs( angle_ - angle2_ ) + 1 );
			// Only 2 or 4 available motor modules send a command; any other count leaves the
			// action doing nothing.
			if( modules == 2 ) {
				// The direction comes from the sign of ticks, and Mathf.Sign(0) is 1. The amount
				// is |ticks| times 0.157, rounded, e.g. -90 gives speed -100 and 14.
				RoboInterface.Robo_1_1_SetDrive( id, 3, 0, speed_ * (int)Mathf.Sign( ticks ), 88, Mathf.RoundToInt( Mathf.Abs( ticks * 0.157f ) ) );
			}
			if( modules == 4 ) {
				RoboInterface.Robo_1_1_SetDrive( id, 15, 0, speed_ * (int)Mathf.Sign( ticks ), 88, Mathf.RoundToInt( Mathf.Abs( ticks * 0.157f ) ) );
			}
		} );
	}

	public override ActionXml CreateActionXml()
	{
		return new TurnActionXml { type = action.type, angle = angle, angle2 = angle2, speed = speed };
	}
	
	public override void ReadActionXml (ActionXml xml)
	{
		base.ReadActionXml (xml);
		TurnActionXml temp = (TurnActionXml)xml;
		angle = temp.angle;
		angle2 = temp.angle2;
		speed = temp.speed;
	}

	public class TurnActionXml : ActionXml {
		[XmlAttribute("angle")]
		public int angle;
		[XmlAttribute("angle2")]
		public int angle2;
		[XmlAttribute("speed")]
		public int speed;
	}
}
