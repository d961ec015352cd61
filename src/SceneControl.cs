/*
 * Rotates the object by each one-finger drag delta and scales it by the frame-to-frame change in
 * two-finger spread.
 */
using UnityEngine;

/// <summary>
/// Scene control for exploring
/// </summary>
public class SceneControl : MonoBehaviour
{

	private Vector3 euler;

	private void Update()
	{
		if (Input.touchCount == 1)
		{
			Touch t = Input.touches[0];
			Vector2 d = t.deltaPosition;
			transform.rotation = Quaternion.Euler(-d.y, -d.x, 0f) * transform.rotation;
		}

		if (Input.touchCount == 2)
		{
			Touch t0 = Input.touches[0];
			Touch t1 = Input.touches[1];

			float d = Vector2.Distance(t0.position, t1.position);
			// old is -1 outside a pinch, so the first pinch frame scales by exactly 1.
			if (old < 0)
				old = d;
			float scale = d / old;
			transform.localScale *= scale;
			old = d;
		}
		else
			old = -1f;

	}

	private float old = -1f;
}
