/*
 * Calls RemoteService.Instance.Send at most rate times per second, e.g. every 0.05 s at the
 * default 20.
 */
using UnityEngine;

public class RemotePlugin : MonoBehaviour
{
	private float nextSend;
	public float rate = 20f;

	private void Update()
	{
		if (Time.time >= nextSend)
		{
			RemoteService.Instance.Send();
			nextSend = Time.time + 1f / rate;
		}
	}
}
