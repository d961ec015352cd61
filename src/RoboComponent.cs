/*
 * Places a UI tile of width by height cells on a Grid found in the scene and lets the user drag it
 * to another cell, or onto a DeleteArea to destroy it. A press asks the grid to start a drag,
 * frees the tile's cells and lifts it. Each drag step moves the tile with the pointer and asks the
 * grid for the nearest empty cell. Release snaps the tile to _x, _y and retakes its cells. The
 * tile also listens for robot configuration events, greying itself out and disabling its controls
 * when its required bits are missing, and its live controls forward values to RemoteService under
 * index.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class RoboComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
    /// <summary>
    /// Size in grid cells; Start multiplies each by the grid's cell size, so a 2 by 1 tile on
    /// 50-unit cells gets a 100 by 50 rect.
    /// </summary>
    public int width = 1, height = 1;

    public int componentIndex;
    /// <summary>
    /// Bitmask of configuration bits this tile needs; 0 means RefreshConfig derives it from type
    /// and index through Module.BitmaskForType.
    /// </summary>
    public long requirement;
    public ModuleType type;
    public int index;
    public Color color;

    /// <summary>
    /// Grid cell of the tile; Set, the snap on release and the highlight during a drag all read
    /// these.
    /// </summary>
    private int _x, _y;

    public ComponentCreator creator;
    public Behaviour[] controls;
    public Sprite shadow;
    public Material greyscale;


    private RectTransform _rectTransform;
    private RectTransform _shadowRectTransform;
    private Grid _grid;
    private CanvasGroup _canvasGroup;

    public bool ignoreComponentIndex;
    /// <summary>
    /// Last value passed to EnableControls, reapplied by RefreshConfig so a configuration change
    /// keeps the requested mode.
    /// </summary>
    private bool controlsEnabled;
    private bool drag;
    /// <summary>
    /// Pointer position minus the tile's world position at press, so the tile keeps its grab point
    /// instead of jumping its pivot under the pointer.
    /// </summary>
    private Vector3 offset;

    public readonly Vector3 DragScale = new Vector3(1.1f, 1.1f, 1.1f);


    public int x
    {
        get
        {
            return _x;
        }
        set
        {
            _x = value;
        }
    }
    public int y
    {
        get
        {
            return _y;
        }
        set
        {
            _y = value;
        }
    }

    /// <summary>
    /// Stores the cell and converts it to a local position through the grid, then either jumps
    /// there or tweens there over 0.2 s keyed on the RectTransform. OnPointerDown removes that key
    /// so a running snap cannot pull against a new drag.
    /// </summary>
    public void Set(int x, int y, bool animated)
    {
        _x = x;
        _y = y;
        Vector3 pos = grid.GridToComponent(this, _x, _y);

        if (animated)
        {
            rectTransform.Tween(rectTransform.localPosition, pos, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
             {
                 rectTransform.localPosition = t.CurrentValue;
             });

        }
        else
        {
            rectTransform.localPosition = pos;
        }
    }

    RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    /// <summary>
    /// Created lazily, so the shadow child exists only once AnimateDrag first needs it.
    /// </summary>
    RectTransform shadowRectTransform
    {
        get
        {
            if (_shadowRectTransform == null)
            {
                CreateShadow();
            }

            return _shadowRectTransform;
        }
    }

    Grid grid
    {
        get
        {
            if (_grid == null)
            {
                _grid = FindObjectOfType<Grid>();
            }
            return _grid;
        }
    }

    CanvasGroup canvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    /// <summary>
    /// The current config is applied here once because the event only reports later changes.
    /// </summary>
    void Start()
    {
        Vector2 size = new Vector2(width * grid.cellSize, height * grid.cellSize);
        rectTransform.sizeDelta = size;
        RoboInterface.RoboConfigurationEvent += RefreshConfig;
        RefreshConfig(RoboInterface.config);
    }

    /// <summary>
    /// Destroying the tile, including after a drop on a DeleteArea, gives its cells back. It
    /// reports the loss, with the creator's componentIndex, to every ComponentCreator that
    /// Resources.FindObjectsOfTypeAll returns, inactive ones included. Both tween keys are removed
    /// so no tween callback touches the tile afterwards.
    /// </summary>
    void OnDestroy()
    {
        if (grid)
        {
            grid.FreeCells(this);
        }

        if (creator)
        {
            ComponentCreator[] creators = Resources.FindObjectsOfTypeAll<ComponentCreator>();
            foreach (ComponentCreator c in creators)
            {
                if (c)
                {
                    c.ComponentDestroyed(this, creator.componentIndex);
                }
            }
        }

        RoboInterface.RoboConfigurationEvent -= RefreshConfig;

        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
        TweenFactory.RemoveTweenKey(rectTransform, TweenStopBehavior.DoNotModify);
    }

    bool elementEnabled_ = true;
    public bool elementEnabled
    {
        get
        {
            return elementEnabled_;
        }
    }

    bool enabledSelf_ = true;
    public bool enabledSelf
    {
        get
        {
            return enabledSelf_;
        }
        set
        {
            enabledSelf_ = value;
            RefreshConfig(RoboInterface.config);
        }
    }

    /// <summary>
    /// The tile is enabled only when every bit of req is set in configInt and enabledSelf is true.
    /// With req 0b0110, config 0b0111 masks to 0b0110 and enables it, while 0b0101 masks to 0b0100
    /// and disables it. A null material restores each graphic's default, and the true argument
    /// includes inactive children.
    /// </summary>
    void RefreshConfig(byte[] config)
    {
        long req = requirement;
        if (req == 0)
        {
            req = Module.BitmaskForType(type, index);
        }

        Debug.Log("RefreshConfig " + req + " config " + RoboInterface.configInt);

        elementEnabled_ = (RoboInterface.configInt & req) == req && enabledSelf_;

        UnityEngine.UI.Graphic[] graphics = transform.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);

        foreach (UnityEngine.UI.Graphic g in graphics)
        {
            g.material = elementEnabled ? null : greyscale;
        }

        EnableControls(controlsEnabled);
    }

    void CreateShadow()
    {
        GameObject go = new GameObject("Shadow");
        _shadowRectTransform = go.AddComponent<RectTransform>();
        _shadowRectTransform.SetParent(transform, false);
        // First sibling, so the shadow draws behind the tile's other children.
        _shadowRectTransform.SetAsFirstSibling();
        _shadowRectTransform.sizeDelta = rectTransform.sizeDelta;

        UnityEngine.UI.Image image = go.AddComponent<UnityEngine.UI.Image>();
        image.sprite = shadow;
        image.type = UnityEngine.UI.Image.Type.Sliced;
    }

    /// <summary>
    /// A control runs only when both the requested mode and elementEnabled are true. Each non-null
    /// control is also sent PlayMode or EditMode, which it may ignore, and null entries are
    /// skipped.
    /// </summary>
    public void EnableControls(bool enabled)
    {
        controlsEnabled = enabled;
        foreach (Behaviour c in controls)
        {
            if (!c)
            {
                continue;
            }
            c.enabled = enabled && elementEnabled;

            if (enabled && elementEnabled)
            {
                c.SendMessage("PlayMode", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                c.SendMessage("EditMode", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // The live controls' values go to the robot through RemoteService, in this component's slot.
    public void SetServo(float angle)
    {
        // The cast drops the fraction, so 45.7 degrees is sent as 45.
        RemoteService.Instance.SetServo(index, (sbyte)angle);
    }

    public void SetLedColor(Color color)
    {
        RemoteService.Instance.SetLedColor(index, color);
    }

    public void SetLedOn(bool on)
    {
        RemoteService.Instance.SetLedOn(index, on);
    }

    public void SetMatrix(bool[,] matrix)
    {
        RemoteService.Instance.SetMatrix(index, ScreenDataHolder.ByteValueFromMatrix(matrix, 0));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second press during a drag, or a grid that refuses to start one, leaves the tile
        // alone.
        if (drag || !grid.StartDrag())
        {
            return;
        }

        drag = true;

        offset = eventData.position;
        offset -= rectTransform.position;

        // Freeing first lets the tile land back on its own cells.
        grid.FreeCells(this);
        grid.HightlightComponent(this, _x, _y);

        // Drawn last to stay on top; turning off raycast blocking lets the pointer's raycast reach
        // what lies beneath, which the DeleteArea checks rely on.
        rectTransform.SetAsLastSibling();
        canvasGroup.blocksRaycasts = false;
        AnimateDrag(true, false);
        TweenFactory.RemoveTweenKey(rectTransform, TweenStopBehavior.DoNotModify);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!drag)
        {
            return;
        }

        drag = false;
        grid.EndDrag();


        Debug.Log(eventData.pointerCurrentRaycast.gameObject);
        WorkspaceLive.projectChanged = true;
        // Over a DeleteArea the tile is destroyed without snapping or retaking cells, leaving
        // cleanup to OnDestroy.
        if (eventData.pointerCurrentRaycast.gameObject)
        {
            if (eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DeleteArea>() != null)
            {
                Destroy(gameObject);
                return;
            }
        }

        Set(_x, _y, true);

        grid.TakeCells(this);
        canvasGroup.blocksRaycasts = true;

        AnimateDrag(false, false);
    }

    public void AnimateDrag(bool drag, bool force)
    {
        // Lifting goes from scale 1 to DragScale and dropping goes back, with force starting from
        // that fixed scale instead of the current one. The shadow grows by 90 by 90 times progress
        // while lifting and shrinks the same way on drop, so halfway through a lift it is 45
        // larger in each direction.
        Vector3 start = drag ? Vector3.one : DragScale;
        Vector3 end = drag ? DragScale : Vector3.one;

        this.Tween(force ? start : rectTransform.localScale, end, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
        {
            rectTransform.localScale = t.CurrentValue;
            shadowRectTransform.sizeDelta = rectTransform.sizeDelta + new Vector2(90f, 90f) * (drag ? t.CurrentProgress : 1f - t.CurrentProgress);
        });
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!drag)
        {
            return;
        }

        Vector3 pos = eventData.position;
        rectTransform.position = pos - offset;

        // These locals go only to FindNearestEmpty; the highlight below uses the stored _x and _y.
        int x, y;
        grid.ComponentToGrid(this, out x, out y);

        grid.FindNearestEmpty(x, y, this);
        grid.HightlightComponent(this, _x, _y);

        // Over a DeleteArea the creator is shown half transparent and put back into its layout,
        // its scroll content is moved to bring it into view, and the grid's drag is ended.
        // Elsewhere the creator is hidden, taken out of layout, and the grid's drag is started
        // again.
        if (eventData.pointerCurrentRaycast.gameObject)
        {
            if (eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DeleteArea>() != null)
            {
                creator.GetComponent<CanvasGroup>().alpha = 0.5f;
                creator.GetComponent<UnityEngine.UI.LayoutElement>().ignoreLayout = false;
                RectTransform creatorRect = (RectTransform)creator.transform;
                RectTransform root = ((RectTransform)creator.transform.parent);
                RectTransform viewport = ((RectTransform)creator.GetComponentInParent<UnityEngine.UI.ScrollRect>().transform);

                // Rebuilds layout so the rects read below include the creator that was just put
                // back into layout.
                Canvas.ForceUpdateCanvases();

                // Here -anchoredPosition.y is the creator's centre below the root's top, and half
                // its height gives the top or bottom edge. With the creator at y -500, height 100,
                // root at 600 and a 300-high viewport, the top edge 450 is above 600, so the root
                // moves to 450. The bottom edge 550 then lies within 450 + 300, so the second test
                // does nothing.
                if (-(creatorRect.anchoredPosition.y) - creatorRect.rect.height / 2f < root.anchoredPosition.y)
                {
                    root.anchoredPosition = new Vector2(root.anchoredPosition.x, -creatorRect.anchoredPosition.y - creatorRect.rect.height / 2f);
                }
                if (-(creatorRect.anchoredPosition.y) + creatorRect.rect.height / 2f > root.anchoredPosition.y + viewport.rect.height)
                {
                    root.anchoredPosition = new Vector2(root.anchoredPosition.x, -creatorRect.anchoredPosition.y + creatorRect.rect.height / 2f - viewport.rect.height);
                }
                grid.EndDrag();
                return;
            }
        }

        creator.GetComponent<CanvasGroup>().alpha = 0;
        creator.GetComponent<UnityEngine.UI.LayoutElement>().ignoreLayout = true;

        grid.StartDrag();
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Drag events start on the first move instead of after the event system's threshold.
        eventData.useDragThreshold = false;
    }


}
