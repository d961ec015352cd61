/*
 * Makes a palette button spawn a RoboComponent. A press or drag clones the prefab and checks the
 * grid for a free cell near the pointer. The pointer events then pass to the clone, so the same
 * gesture keeps dragging it. While its clone exists, the button is hidden and non-interactive, and
 * ComponentDestroyed brings it back for that clone. With allowClick and an axis flag, creation
 * waits until the drag covers CreateDistance along that axis, so a drag across the other axis can
 * pass to the palette instead. At Start, an existing component with the same type, requirement and
 * index is adopted and the button hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ComponentCreator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler, IBeginDragHandler {
    public RoboComponent prefab;
    /// <summary>
    /// Picks the icon and is copied into the clone's index and componentIndex, which is what Start
    /// and ComponentDestroyed compare against.
    /// </summary>
    public int componentIndex = 0;

    public bool allowClick = false;

    public bool horizontalDragEvent = false;
    public bool verticalDragEvent = false;

    public Text number;
    public Image icon;
    public Sprite[] icons;

    Grid grid;
    WorkspaceLive controller;
    Selectable selectable;
    PassDrag passDrag;

    CanvasGroup canvasGroup;
    LayoutElement layoutElement;

    public RoboComponent component;
    /// <summary>
    /// Measured in screen pixels, since it is compared with differences of PointerEventData
    /// positions.
    /// </summary>
    readonly float CreateDistance = 20.0f;

    /// <summary>
    /// Set only by PointerDown, so OnPointerUp forwards the release only for a clone made during
    /// the current gesture.
    /// </summary>
    bool created;
    /// <summary>
    /// Once a drag moves CreateDistance across the creation axis, creation stays blocked until the
    /// next OnBeginDrag clears this.
    /// </summary>
    bool neverCreate;
    bool menuHidden;

	// Use this for initialization
	void Start () {
        grid = FindObjectOfType<Grid>();
        controller = FindObjectOfType<WorkspaceLive>();
        selectable = GetComponentInChildren<Selectable>();
        passDrag = GetComponent<PassDrag>();

        // Added at runtime so HideButton can fade the button and drop it from the layout.
        canvasGroup = gameObject.AddComponent<CanvasGroup>();
        layoutElement = gameObject.AddComponent<LayoutElement>();

        // An icon wins over the number label. For example, index 2 with only two icons shows text
        // "3", appended after a space when the label already has text.
        if (componentIndex < icons.Length) {
            icon.sprite = icons[componentIndex];
            icon.SetNativeSize();
            icon.gameObject.SetActive(true);
        } else if (number) {
            string txt = (componentIndex + 1).ToString();
            if (number.text.Length == 0)
                number.text = txt;
            else
                number.text += " " + txt;
        }
        
        // Adopts a component already in the scene that matches this button, so a restored layout
        // does not offer a second copy of it.
        RoboComponent []components = FindObjectsOfType<RoboComponent>();
        for (int i = 0; i < components.Length; i++) {
            if ((prefab.type == components[i].type) && (prefab.requirement == components[i].requirement) && (componentIndex == components[i].index)) {
                selectable.interactable = false;
                HideButton(true);
                component = components[i];
                break;
            }
        }
    }

    /// <summary>
    /// The object stays active but is invisible, non-interactive and ignored by the layout, so
    /// neighbouring buttons close the gap.
    /// </summary>
    void HideButton (bool hide) {
        canvasGroup.interactable = !hide;
        canvasGroup.alpha = hide ? 0 : 1;
        layoutElement.ignoreLayout = hide;
    }

    public void ComponentDestroyed(RoboComponent component, int index) {

        // Only this button's own clone, with the same index, makes it visible and interactive
        // again.
        if (component == this.component && index == componentIndex) {
            selectable.interactable = true;
            selectable.enabled = false;
            selectable.enabled = true;
            component = null;

            HideButton(false);
        }
    }

    void OnEnable() {
    }

    IEnumerator StupidProcedure() {
        yield return new WaitForEndOfFrame();
        
        if (tag == "Ignore")
            yield break;
	
        if (!selectable.IsInteractable())
            yield break;

        prefab.transform.localPosition = Vector3.zero;

        int x, y;
        grid.ComponentToGrid(prefab, out x, out y);

        if (grid.FindNearestEmpty(x, y, prefab)) {
	        prefab.componentIndex = componentIndex;
	        prefab.index = componentIndex;
	        prefab.creator = this;
	        component = Instantiate(prefab);
	        component.transform.SetParent(grid.transform, false);
	        component.Set(prefab.x, prefab.y, false);
	        grid.TakeCells(component);
	        controller.playButton.GetComponent<Button>().interactable = true;
	        component.AnimateDrag(false, true);
            if (controller.Playing) {
                component.EnableControls(true);
                component.enabled = false;
            }
	        selectable.interactable = false;
            HideButton(true);
        }
    }

    /// <summary>
    /// Shared creation path for a press, a drag start or an axis drag that passed CreateDistance;
    /// it does nothing while the button is non-interactive.
    /// </summary>
    void PointerDown(PointerEventData eventData) {

        if (!selectable.IsInteractable()) {
            return;
        }

        menuHidden = false;

        // Moving the prefab to the pointer lets ComponentToGrid turn the pointer into grid
        // coordinates; prefab.x and prefab.y are then copied to the clone.
        prefab.transform.position = eventData.position;
        
        int x, y;
        grid.ComponentToGrid(prefab, out x, out y);

        // With no free cell, a message is shown, nothing is created and the button stays as it
        // was.
        if (grid.FindNearestEmpty(x, y, prefab) == false) {
            controller.noEmptySpaceMessage.SetActive(true);
            return ;
        }

        prefab.componentIndex = componentIndex;
        prefab.index = componentIndex;
        prefab.creator = this;
        component = Instantiate(prefab);
        // During the drag the clone hangs under the controller; OnPointerUp moves it under the
        // grid, keeping its world position.
        component.transform.SetParent(controller.transform, false);
        component.x = prefab.x;
        component.y = prefab.y;
        component.transform.position = eventData.position;

        // Forwarding the press makes the new clone start its own drag from this same pointer.
        component.OnPointerDown(eventData);

        controller.hint.SetActive(false);
        controller.playButton.GetComponent<Button>().interactable = true;

        selectable.interactable = false;
        HideButton(true);

        created = true;

    }

    /// <summary>
    /// With allowClick, axis-gated buttons only reset neverCreate and re-enable passDrag here;
    /// other buttons create at drag start instead of on press.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (allowClick) {
            if (verticalDragEvent) {
                neverCreate = false;
                if (passDrag) passDrag.enabled = true;
            } else if (horizontalDragEvent) {
                neverCreate = false;
                if (passDrag) passDrag.enabled = true;
            }
            else {
                PointerDown(eventData);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData) {

        // Without allowClick, the press itself creates the component.
        if (!allowClick) {
            PointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (component == null || !created) {
            return;
        }
        component.transform.SetParent(grid.transform,true);
        component.OnPointerUp(eventData);
        created = false;
    }

    public void OnDrag(PointerEventData eventData) {

        // Example with the vertical flag and a press at y=100: at y=125 (|Δy| = 25 ≥ 20) a
        // component is created, unless x had already moved 20 or more, which sets neverCreate
        // first.
        if (verticalDragEvent) {
            if (!neverCreate) {
                if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= CreateDistance) {
                    neverCreate = true;
                }
            }
            if (component == null) {
                if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= CreateDistance && !neverCreate) {
                    PointerDown(eventData);
                    if (passDrag) passDrag.enabled = false;
                }
            }
        } else if (horizontalDragEvent) {
            if (!neverCreate) {
                if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= CreateDistance) {
                    neverCreate = true;
                }
            }
            if (component == null) {
                if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= CreateDistance && !neverCreate) {
                    PointerDown(eventData);
                    if (passDrag) passDrag.enabled = false;
                }
            }
        }

        Drag (eventData);
    }

    /// <summary>
    /// Runs on every drag event, but only forwards once a clone exists; menuHidden flips when the
    /// pointer ray hits the Grid.
    /// </summary>
    void Drag(PointerEventData eventData) {
        if (component == null)
            return;

        if (!menuHidden) {
            if (eventData.pointerCurrentRaycast.gameObject) {
                if (eventData.pointerCurrentRaycast.gameObject.GetComponent<Grid>() != null) {
                    menuHidden = true;
                }
            }
        }

        component.OnDrag(eventData);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        eventData.useDragThreshold = false;
    }
    
    /// <summary>
    /// Visibility is set through the GameObject's active state.
    /// </summary>
    public void VisibilityChanged(bool visible) {
        gameObject.SetActive(visible);
    }
}
