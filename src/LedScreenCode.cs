/*
 * Draws an editable square LED grid of size by size Image pixels and keeps its on/off state in a
 * bool array indexed [y, x]. A press toggles the touched pixel and takes that new value as the
 * brush, and dragging paints the brush over every pixel it touches. Each change reports the whole
 * array through onValueChanged, while SetMatrix loads a pattern without raising that event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LedScreenCode : UIBehaviour, IPointerDownHandler, IDragHandler, IInitializePotentialDragHandler
{
    public Sprite spriteOff;
    public Sprite spriteOn;
    bool[,] value;
    Image[,] images;
    RectTransform rectTransform;
    public float pixelSize = 36.0f;
    public int size = 8;
    public int corner = 1;

    [System.Serializable]
    public class ValueChangedEvent : UnityEvent<bool[,]> { }
    public ValueChangedEvent onValueChanged;

    bool brush = false;

    protected override void Awake()
    {
        base.Awake();

        value = new bool[size, size];
        images = new Image[size, size];
        rectTransform = GetComponent<RectTransform>();

        // A cell's corner distance is its distance to the nearer horizontal edge plus its distance
        // to the nearer vertical edge. With size 8 and corner 1, only the four corner cells (sum
        // 0) are skipped; with corner 2, the two neighbours of each corner are skipped too, and
        // those cells keep a null image.
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // don't draw corners
                if (Mathf.Min(y, size - y - 1) + Mathf.Min(x, size - x - 1) < corner)
                {
                    continue;
                }

                GameObject newObject = new GameObject();
                newObject.name = "Pixel";
                Image newImage = newObject.AddComponent<Image>();
                newImage.transform.SetParent(transform, false);
                // Centres the grid on this transform: with size 8 and pixelSize 36, column 0 sits
                // at (0 - 4 + 0.5) * 36 = -126.
                newImage.rectTransform.localPosition = 
                    new Vector2((x - size / 2f + 0.5f) * pixelSize, (y - size / 2f + 0.5f) * pixelSize);
                images[y, x] = newImage;
                RefreshImage(x, y);
            }
        }
    }

    void RefreshImage(int x, int y)
    {
        if (images[y, x] == null) return;
        images[y, x].sprite = value[y, x] ? spriteOn : spriteOff;
        images[y, x].SetNativeSize();
        if (value[y, x])
        {
            // Lit pixels are moved last among their siblings so they are drawn over unlit ones.
            images[y, x].transform.SetAsLastSibling();
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint)) 
        { 
            // Inverts the placement: a local x of -126 gives (-126 + 144) / 36 = 0.5, which floors
            // to column 0. Points outside the grid land outside 0..size-1 and are ignored.
            int x = Mathf.FloorToInt((localPoint.x + size * pixelSize / 2) / pixelSize);
            int y = Mathf.FloorToInt((localPoint.y + size * pixelSize / 2) / pixelSize);

            if (x < 0 || y < 0 || x >= size || y >= size) return;

            brush = !value[y, x];
            SetPixel(x, y, brush);
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint);

        int x = Mathf.FloorToInt((localPoint.x + size * pixelSize / 2) / pixelSize);
        int y = Mathf.FloorToInt((localPoint.y + size * pixelSize / 2) / pixelSize);

        if (x < 0 || y < 0 || x >= size || y >= size) return;

        SetPixel(x, y, brush);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }

    void SetPixel(int x, int y, bool on)
    {
        value[y, x] = on;
        RefreshImage(x, y);
        // Passes the live array rather than a copy, so listeners share the current state.
        onValueChanged.Invoke(value);
    }
    
    public void SetMatrix(bool[,] matrix)
    {
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                value[y,x] = matrix[y, x];
                RefreshImage(x, y);
            }
        }
    }
}
