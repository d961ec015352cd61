/*
 * Keeps a LayoutElement's preferred size in step with the object's local scale every frame, so a
 * 100-wide element scaled to 0.5 asks for 50.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutElementScaler : MonoBehaviour
{
	LayoutElement element;
	float width, height;
	
	void Start ()
	{
		element = GetComponent<LayoutElement>();
		width = element.preferredWidth;
		height = element.preferredHeight;
		Refresh();
	}

	void Update ()
	{
		Refresh();
	}

	void Refresh ()
	{
		element.preferredWidth = width * transform.localScale.x;
		element.preferredHeight = height * transform.localScale.y;
		Debug.Break();
	}
}
