/*
 * Holds a message shown while the robot runs. Between Start and OnDestroy it listens for state
 * changes, and it shows the message for two seconds when the reported state is the one its parent
 * StatePlugin stands for. Its state machine action makes no robot call and only waits one second
 * after each Reset.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class NotificationDataHolder : DataHolder
{
	private WorkspaceCode workspace;

	private string message_ = string.Empty;
	public string message
	{
		get { return message_; }
		set { message_ = value; }
	}

	private void Start()
	{
		workspace = UnityEngine.Object.FindObjectOfType<WorkspaceCode> ();
		// Subscribed in Start and removed in OnDestroy, so a destroyed block stops receiving state
		// events.
		RoboInterface.CurrentStateEvent += StateChanged;
	}

	private void OnDestroy()
	{
		RoboInterface.CurrentStateEvent -= StateChanged;
	}

	/// <summary>
	/// stateId is the state id reported by the robot. It is compared with the service id of the parent
	/// StatePlugin.
	/// </summary>
	private void StateChanged(byte stateId)
	{
		var plugin = GetComponentInParent<StatePlugin> ();
		if (plugin != null && plugin.Service != null && plugin.Service.Id == stateId) {
			NotificationManager.Instance.Notify (message_, 2.0f);
		}
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachineAction ();
	}

	public override void RefreshService(StateService service)
	{
		
	}

	public override ActionXml CreateActionXml()
	{
		return new NotificationActionXml {
			type = action.type,
			message = message_
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		NotificationActionXml nxml = (NotificationActionXml)xml;
		message = nxml.message;
	}

	private class StateMachineAction : StateMachine.Action
	{
		private float target;

		public StateMachineAction ()
			: base(null)
		{
			
		}

		public override void Reset()
		{
			// Until the first Reset, target is 0, so IsDone reports done at once.
			target = Time.time + 1.0f;
			base.Reset ();
		}

		public override bool IsDone()
		{
			if (target < 0)
				return false;
			if (Time.time >= target) {
				done = true;
			}
			return base.IsDone ();
		}
	}

	public class NotificationActionXml : ActionXml
	{
		[XmlAttribute("message")]
		public string message;
	}
}
