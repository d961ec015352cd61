using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// While eraseMode is on, a tap on this object removes the state, action, trigger or transition it
/// belongs to.
/// </summary>
public class EraserTool : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    private void Awake()
    {
        enabled = eraseMode;
    }

    // Makes this object the press target, so the click comes back to it (as in SettingsPopup).
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!eraseMode)
            return;

        // The nearest State, Action, Trigger or Transition at or above this object is removed; its
        // OnDestroy unpins it and removes its links.
        for (Transform t = transform; t != null; t = t.parent)
        {
            if (t.GetComponent<Action>() || t.GetComponent<Trigger>() || t.GetComponent<Transition>() || t.GetComponent<State>())
            {
                Destroy(t.gameObject);
                WorkspaceCode.projectChanged = true;
                return;
            }
        }
    }

    static bool eraseMode_ = false;
    /// <summary>
    /// Setting this toggles every EraserTool. FindObjectsOfTypeAll also reaches inactive objects,
    /// which FindObjectsOfType does not.
    /// </summary>
    public static bool eraseMode { get => eraseMode_; set
        {
            eraseMode_ = value;
            EraserTool[] erasers = Resources.FindObjectsOfTypeAll<EraserTool>();
            foreach (EraserTool eraser in erasers)
            {
                eraser.enabled = value;
            }
        }
    }
}
