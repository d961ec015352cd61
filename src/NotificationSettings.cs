/*
 * Keeps a notification block's message and one input field in step, in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationSettings : SettingsCode
{
	public InputField			input;
	#region public methods
	
	/// <summary>
	/// Stores the given text as the message without checking its length or content.
	/// </summary>
	public void InputChanged (string text)
	{
		((NotificationDataHolder)holder).message = text;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			input.text = ((NotificationDataHolder)holder).message;
		}
	}

	#endregion
}
