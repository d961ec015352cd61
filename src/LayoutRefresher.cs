using UnityEngine;
using UnityEngine.UI;

public class LayoutRefresher : MonoBehaviour
{
    LayoutGroup layout;

    // Start is called before the first frame update
    void Start()
    {
        layout = GetComponent<LayoutGroup>();
    }

    void LateUpdate()
    {
        Canvas.ForceUpdateCanvases();
        // Toggling the group off and on makes it rebuild its layout every frame.
        layout.enabled = false;
        layout.enabled = true;
    }
}
