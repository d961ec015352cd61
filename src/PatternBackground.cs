/*
 * Keeps a tiled background covering a panning, scaling parent. Each frame it shifts its own local
 * position by whole steps of half the sprite size until the parent's position plus its scaled
 * local offset lies within plus or minus that half size on each axis. Start must run first to
 * cache the size.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatternBackground : MonoBehaviour
{
	private RectTransform rectTransform;
	private Vector2 size;

	public PatternBackground()
	{
	}

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		// The step is half the sprite's pixel size: a 256-wide sprite steps by 128 whenever the
		// combined x leaves -128..128.
		size = GetComponent<Image>().sprite.rect.size * 0.5f;
	}

	private void Update()
	{
		Vector3 localPosition = rectTransform.localPosition;
		Vector3 parentPosition = rectTransform.parent.localPosition;
		Vector3 localScale = rectTransform.parent.localScale;
		while (parentPosition.x + localPosition.x * localScale.x < -size.x)
		{
			localPosition.x += size.x;
		}
		while (parentPosition.x + localPosition.x * localScale.x > size.x)
		{
			localPosition.x -= size.x;
		}
		while (parentPosition.y + localPosition.y * localScale.y < -size.y)
		{
			localPosition.y += size.y;
		}
		while (parentPosition.y + localPosition.y * localScale.y > size.y)
		{
			localPosition.y -= size.y;
		}
		rectTransform.localPosition = localPosition;
	}
}
