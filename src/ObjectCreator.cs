/*
 * Spawns a draggable copy of a prefab when a toolbox element is dragged and forwards pointer and
 * drag events to the copy through SendMessage. Elements without verticalDragEvent create the copy
 * at drag start. Vertical ones create it only after 8 units of vertical movement, and not at all
 * once the pointer has moved 40 units sideways. Module data read in Awake is written into the
 * copy's Action, Trigger and ModuleRequirement.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectCreator : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler {

    public GameObject prefab;

    public bool verticalDragEvent;

    [HideInInspector]
    public int elementIndex;

    private long requirement;
    private ModuleType moduleType;

    private Canvas canvas;
    private GameObject content;

    private PassDrag passDrag;

    /// <summary>
    /// Sideways movement of this distance blocks creation, and a fifth of it (8) of vertical
    /// movement triggers creation.
    /// </summary>
    private readonly float CreateDistance = 40;

    /// <summary>
    /// The created copy, not this object.
    /// </summary>
    private GameObject copy;

    /// <summary>
    /// Reset at the start of each vertical drag, so one sideways drag does not block later ones.
    /// </summary>
    private bool neverCreate = false;

    private void Awake() {
        canvas = FindObjectOfType<Canvas>().rootCanvas;
        content = GameObject.FindGameObjectWithTag("Content");

        passDrag = GetComponent<PassDrag>();

        ModuleVisible moduleOrigin = GetComponent<ModuleVisible>();
        if (moduleOrigin) {
            requirement = moduleOrigin.requirement;
            moduleType = moduleOrigin.type;
            elementIndex = moduleOrigin.index;
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (verticalDragEvent) {
            neverCreate = false;
        } else {
            PointerDown(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        PointerUp(eventData);

        if (passDrag) {
            passDrag.enabled = true;
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (verticalDragEvent) {
            // Vertical drag started - create toolbox element scrolling
            if (copy == null) {
                // For example, a press at y 100 with the pointer now at y 109 gives 9 >= 8 and
                // creates the copy. PassDrag stays disabled until OnEndDrag re-enables it.
                if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= CreateDistance / 5 && !neverCreate) {
                    PointerDown(eventData);

                    if (passDrag) {
                        passDrag.enabled = false;
                    }
                }
            }

            // toolbox element was not reliesed in left/right side
            if (!neverCreate) {
                if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= CreateDistance) {
                    neverCreate = true;
                }
            }
        }

        Drag(eventData);
    }

    /// <summary>
    /// Guarded so that one drag creates at most one copy. The copy is placed on the root canvas at
    /// this element's position.
    /// </summary>
    private void PointerDown(PointerEventData eventData) {
        if (copy != null)
            return;

        copy = Instantiate(prefab);

        copy.transform.SetParent(canvas.transform, false);
        copy.transform.position = transform.position;

        var action = copy.GetComponentInChildren<Action>();
        if (action) {
            action.elementNumber = elementIndex;
        }

        var trigger = copy.GetComponentInChildren<Trigger>();
        if (trigger) {
            trigger.elementNumber = elementIndex;
        }

        var module = copy.GetComponentInChildren<ModuleRequirement>();
        if (module) {
            // A requirement of 0 counts as unset, so Module.BitmaskForType builds one from the
            // module type and index.
            module.requirement = requirement == 0 ? Module.BitmaskForType(moduleType, elementIndex) : requirement;
        }

        // The copy receives press and begin-drag as if it had been pressed itself, and the later
        // OnDrag calls move it.
        copy.SendMessage("OnPointerDown", eventData);
        copy.SendMessage("OnBeginDrag", eventData);
    }

    private void PointerUp(PointerEventData eventData) {
        if (copy == null)
            return;

        copy.SendMessage("OnPointerUp", eventData);
        copy.SendMessage("OnEndDrag", eventData);

        // A drop on the delete area also removes this element from its list (robot sounds, IR codes).
        var list = GetComponentInParent<ElementContainer>();
        if (list && eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DeleteAreaCode>() != null)
            list.ElementRemoved(this);

        // Cleared so that the next drag creates a fresh copy.
        copy = null;
    }

    private void Drag(PointerEventData eventData) {
        if (copy == null)
            return;

        copy.SendMessage("OnDrag", eventData);
    }

    /// <summary>
    /// With the drag threshold off, OnBeginDrag fires on the first movement, and the distances
    /// above are measured here instead.
    /// </summary>
    public void OnInitializePotentialDrag(PointerEventData eventData) {
        eventData.useDragThreshold = false;
    }
}
