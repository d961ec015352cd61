/*
 * Labels an object with its name and 1-based number and picks its icon. Styles within the icons
 * use that sprite with no number; higher ones use defaultIcon and show the count past the icons.
 * For example, with 3 icons, style 4 shows "2", and a negative style only sets the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectStyle : MonoBehaviour {

    public Text label;
    public Text number;
    public Image icon;

    public string name;
    public Sprite defaultIcon;
    public Sprite[] icons;

    public void SetStyle(int style) {
        if (label)
            label.text = name + " " + (style + 1);

        if (style >= 0) {
            if (style < icons.Length) {
                number.text = string.Empty;
                icon.sprite = icons[style];
            } else {
                number.text = (style + 1 - icons.Length).ToString();
                icon.sprite = defaultIcon;
            }
        }
    }
}
