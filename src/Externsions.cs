/*
 * Extension helpers for transform searches, bit tests on configuration bytes, color alpha and
 * sliced fill layout.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Externsions {
    /// <summary>
    /// Checks direct children with Transform.Find first, then recurses depth-first into each child;
    /// returns null when nothing matches.
    /// </summary>
    public static Transform FindInChildren(this Transform transform, string name) {
        var t = transform.Find(name);
        if (t != null) return t;

        foreach (Transform child in transform) {
            t = child.FindInChildren(name);
            if (t != null) return t;
        }

        return null;
    }

    /// <summary>
    /// True when other is this object or any of its descendants, searched depth-first.
    /// </summary>
    public static bool IsInHierarchy(this GameObject gameObject, GameObject other) {
        if (gameObject == other) return true;

        foreach (Transform child in gameObject.transform) {
            if (child.gameObject.IsInHierarchy(other)) return true;
        }

        return false;
    }

    public static bool CheckBit(this byte[] config, int byte_, int bit_) {
        // Example: config[1] = 0b0100 with bit 2 gives true.
        return (config[byte_] & (1 << bit_)) != 0;
    }

    /// <summary>
    /// The same color with another alpha.
    /// </summary>
    public static Color ColorWithAlpha(this Color color, float alpha) {
        // Color is a struct, so the caller's value keeps its old alpha.
        color.a = alpha;
        return color;
    }

    public static void FillSliced(this Image image) {
        // Resizes the image through offsets instead of Image fill. With parent width 200 and
        // fillAmount 0.25, a left origin sets offsetMax.x to -150 and a right origin sets
        // offsetMin.x to 150; other origins change nothing.
        var amount = image.fillAmount;
        var size = ((RectTransform) image.rectTransform.parent).sizeDelta;
        switch(image.fillOrigin) {
                case (int) Image.OriginHorizontal.Left:
                image.rectTransform.offsetMin = Vector2.zero;
                image.rectTransform.offsetMax = new Vector2(size.x * (amount - 1), 0);
                break;
                case (int) Image.OriginHorizontal.Right:
                image.rectTransform.offsetMin = new Vector2(size.x * (1 - amount), 0);
                image.rectTransform.offsetMax = Vector2.zero;
                break;
        }
    }
}
