/*
 * Keeps a settings data object for a live panel and can destroy its own GameObject.
 */
using UnityEngine;

public class SettingsLive : MonoBehaviour
{
	private ISettingsData data_;

	public virtual ISettingsData data
	{
		get { return data_; }
		set { data_ = value; }
	}

	public void DestroySelf()
	{
		Destroy(gameObject);
	}
}
