/*
 * Edits an accelerometer trigger's condition with three toggles and shows live sensor state as
 * three dots. Every half second Update requests a reading for the trigger's element. The handler
 * is subscribed in Start and removed in OnDestroy, and it updates the dots only when the event's
 * index matches that element.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccelerometerTriggerSettings : SettingsCode
{
	public Toggle putDown;

	public Toggle pickUp;

	public Toggle movement;

	public GameObject[] dots;

	private float cooldown;

	private void Start()
	{
		RoboInterface.AccelerometerEvent += AccelerometerEvent;
	}

	private void OnDestroy()
	{
		RoboInterface.AccelerometerEvent -= AccelerometerEvent;
	}

	private void AccelerometerEvent(bool putDown, bool pickUp, bool movement, int index)
	{
		if (holder.trigger.elementNumber == index)
		{
			dots[0].SetActive(putDown);
			dots[1].SetActive(pickUp);
			dots[2].SetActive(movement);
		}
	}

	private new void Update()
	{
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			RoboInterface.RequestAccelerometer(holder.trigger.elementNumber);
			// Resetting to 0.5 instead of adding it back means a long frame still sends only one
			// request.
			cooldown = 0.5f;
		}
	}

	public void TypeChanged()
	{
		// PutDown is the default, then PickUp and Movement override it in that order, so if
		// several toggles are on, Movement wins.
		AccelerometerTriggerDataHolder.Condition condition = AccelerometerTriggerDataHolder.Condition.PutDown;
		if (pickUp.isOn)
		{
			condition = AccelerometerTriggerDataHolder.Condition.PickUp;
		}
		if (movement.isOn)
		{
			condition = AccelerometerTriggerDataHolder.Condition.Movement;
		}
		((AccelerometerTriggerDataHolder)holder).condition = condition;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			// Only PickUp and Movement switch a toggle on; PutDown leaves the toggles as they are.
			switch (((AccelerometerTriggerDataHolder)holder).condition)
			{
			case AccelerometerTriggerDataHolder.Condition.PickUp:
				pickUp.isOn = true;
				break;
			case AccelerometerTriggerDataHolder.Condition.Movement:
				movement.isOn = true;
				break;
			}
		}
	}
}
