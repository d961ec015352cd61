/*
 * Holds a wait time in seconds, with a default of 30, saved as an XML attribute with the element
 * index. Its state machine action sets a finish time each time it is reset and reports done once
 * that time has passed. Any time over 60 never finishes.
 */
using System.Xml.Serialization;
using UnityEngine;

public class WaitDataHolder: DataHolder {

	int time_ = 30;

	public int time {
		get { return time_; }
		set { time_ = value; }
	}

	public override void RefreshService( StateService service )
	{
	}

	class StateMachineAction : StateMachine.Action
	{
		WaitDataHolder dh;

		float target;

		public StateMachineAction( WaitDataHolder dh ) : base( null )
		{
			this.dh = dh;
		}

		public override void Reset()
		{
			// Times over 60 mark the wait as endless with a negative target.
			if( dh.time_ > 60 )
			{
				target = -1.0f;
			}
			else
			{
				target = Time.time + dh.time_;
			}
			base.Reset();
		}

		public override bool IsDone()
		{
			// An endless wait never reports done.
			if( target < 0 )
				return false;
			if( Time.time >= target )
				done = true;
			return base.IsDone();
		}
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachineAction( this );
	}

	public override ActionXml CreateActionXml()
	{
		return new WaitActionXml { type = action.type, index = action.elementNumber, time = time };
	}
	
	public override void ReadActionXml (ActionXml xml)
	{
		base.ReadActionXml (xml);
		WaitActionXml temp = (WaitActionXml)xml;
		// The index is applied here after base.ReadActionXml has run.
		action.elementNumber = temp.index;
		time = temp.time;
	}

	public class WaitActionXml : ActionXml {
		[XmlAttribute("time")]
		public int time;
	}
}
