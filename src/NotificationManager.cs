/*
 * Creates notifications from a prefab on a canvas and copies optional extra elements into each
 * one's layout. Each notification is hidden and destroyed after its lifetime. Instance finds the
 * scene's manager lazily and caches it.
 */
using System.Collections;

using UnityEngine;

public class NotificationManager : MonoBehaviour {
    public Notification prefab;
    public Canvas canvas;

    private static NotificationManager instance;

    /// <summary>
    /// Unity's overloaded bool check also treats a destroyed manager as missing, so in that case it
    /// is looked up again.
    /// </summary>
    public static NotificationManager Instance {
        get {
            if (!instance)
                instance = FindObjectOfType<NotificationManager>();

            return instance;
        }
    }

    /// <summary>
    /// Without an assigned canvas, the root of the first Canvas found is used.
    /// </summary>
    private void Start() {
        if (!canvas)
            canvas = FindObjectOfType<Canvas>().rootCanvas;
    }

    /// <summary>
    /// A disabled manager drops messages; the update dialog disables it while open. Null entries
    /// are skipped. Each left element is moved to the front, so the left elements end up in reverse
    /// order, while right elements keep theirs.
    /// </summary>
    public void Notify(string message, float lifetime, Transform[] left = null, Transform[] right = null) {
        if (!enabled)
            return;

        Notification notification = Instantiate(prefab, canvas.transform);
        notification.text.text = message;
        if (left != null) {
            foreach (Transform element in left) {
                if (element == null)
                    continue;
                var newElement = Instantiate(element);
                newElement.SetParent(notification.layout, false);
                newElement.SetAsFirstSibling();
            }
        }
        if (right != null) {
            foreach (Transform element in right) {
                if (element == null)
                    continue;
                var newElement = Instantiate(element);
                newElement.SetParent(notification.layout, false);
                newElement.SetAsLastSibling();
            }
        }
        notification.Show(true);
        StartCoroutine(LifeCoroutine(notification, lifetime));
    }

    IEnumerator LifeCoroutine(Notification notification, float lifetime) {
        yield return new WaitForSeconds(lifetime);

        notification.Show(false, true);
    }
}
