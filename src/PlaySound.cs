/*
 * Acts as a press button on a RoboComponent. It tints the target graphic while held and, on press,
 * asks RoboInterface to play the IR code or sound numbered componentIndex + 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySound : UnityEngine.EventSystems.UIBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IEventSystemHandler
{
	public Graphic target;
	public Color normal;
	public Color pressed;
	public Text number;
	public Image icon;
	public bool ir;
	public Sprite[] icons;
	private RoboComponent component;

	public PlaySound()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		component = GetComponent<RoboComponent>();
		// Indices covered by icons show that icon; others show a one-based number label, e.g.
		// index 5 with five icons shows "6".
		if (component.componentIndex < icons.Length)
		{
			icon.sprite = icons[component.componentIndex];
			icon.gameObject.SetActive(true);
		}
		else
		{
			number.text = (component.componentIndex + 1).ToString();
		}
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		target.color = pressed;
		if (ir)
		{
			RoboInterface.PlayIr((byte)(component.componentIndex + 1));
		}
		else
		{
			RoboInterface.PlaySound((byte)(component.componentIndex + 1));
		}
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		target.color = normal;
	}
}
