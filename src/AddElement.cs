/*
 * Adds a numbered copy of a prefab to a container, keeps lastElement at the end, and expands the
 * enclosing ActionGroup. On the third call (number 2) the name reads "elementName 3", the index
 * reads "3" and elementIndex is startIndex + 2.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class AddElement : MonoBehaviour {
    public Transform container;

    public Transform prefab;

    public Transform lastElement;

    public string elementName;

    public int startIndex;

    private int number;

    public void AddNewElement() {
        var element = Instantiate(prefab);
        element.FindInChildren("Name").GetComponent<Text>().text = elementName + " " + (number + 1);
        element.SetParent(container, false);

        if (lastElement)
            lastElement.SetAsLastSibling();

        element.GetComponentInChildren<ObjectCreator>().elementIndex = startIndex + number;

        element.FindInChildren("Index").GetComponent<Text>().text = (number + 1).ToString();

        number++;

        var actionGroup = container.GetComponentInParent<ActionGroup>();
        if (actionGroup)
            actionGroup.Expand(true);
    }
}
