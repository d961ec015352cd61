/*
 * Shows the highlighted sprite on the attached Image while the pointer is over it, and restores
 * the starting sprite on pointer exit or when disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeleteArea: MonoBehaviour, IPointerEnterHandler,IPointerExitHandler {

	public Sprite highlighted;
	private Sprite normal;

	private Image image;

	void Start () {
        image = GetComponent<Image>();
        // Read once in Start, so exit and disable restore the sprite the Image had at startup.
        normal = image.sprite;
	}

    void OnDisable()
    {
        image.sprite = normal; 
    }

	public void OnPointerEnter( PointerEventData eventData )
	{
        image.sprite = highlighted;
	}
	
	public void OnPointerExit( PointerEventData eventData )
	{
        image.sprite = normal;
	}
}
