/*
 * Keeps a grid of square cells sized to fit the parent rect and tracks which cells the placed
 * components occupy. Whenever the fitted column or row count changes, the occupancy array is
 * rebuilt and every component is placed again. Each component goes to its own spot if that is
 * free, or else to the first free spot in a scan of rows from y 0. ComponentToGrid and
 * GridToComponent convert between pixel and cell coordinates. Callers bracket a drag with
 * StartDrag and EndDrag while HightlightComponent previews the target cells.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Grid : UIBehaviour
{
    public float cellSize = 196;
    public float highlightSize = 208;

    public RectTransform highlight;

    public GameObject deleteArea;
    public GameObject playButton;

    int width_;
    int height_;

    /// <summary>
    /// Indexed [row, column], that is [y, x]; true means taken.
    /// </summary>
    bool[,] cells;

    RectTransform rectTransform;
    Vector2 originalSizeDelta;

    bool drag = false;

    public int width
    {
        get { return width_; }
    }
    
    public int height
    {
        get { return height_; }
    }

    protected override void Awake()
    {
        base.Awake();
        rectTransform = GetComponent<RectTransform>();
        originalSizeDelta = rectTransform.sizeDelta;
        if (RefreshGridSize())
        {
            PlaceComponents();
        }
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        // Resize callbacks that arrive before Awake has run are skipped.
        if (rectTransform == null)
        {
            return;
        }
        if (RefreshGridSize())
        {
            PlaceComponents();
        }
    }

    bool RefreshGridSize()
    {
        Vector2 size = new Vector2(transform.parent.GetComponent<RectTransform>().rect.width, transform.parent.GetComponent<RectTransform>().rect.height);
        size += originalSizeDelta;

        // Example: a 1000x800 parent with zero authored delta and cellSize 196 gives 5 columns and
        // 4 rows, or 980x784, so sizeDelta becomes (-20, -16).
        int width = Mathf.FloorToInt(size.x / cellSize);
        int height = Mathf.FloorToInt(size.y / cellSize);

        float newWidth = width * cellSize;
        float newHeight = height * cellSize;

        // A size too small for one cell, or an unchanged count, keeps the old grid and skips
        // re-placement.
        if (width <= 0 || height <= 0 || (width == width_ && height == height_))
        {
            return false;
        }

        width_ = width;
        height_ = height;

        // The new array starts empty; both callers run PlaceComponents after a true result, which
        // fills it again.
        cells = new bool[height_, width_];

        rectTransform.sizeDelta = originalSizeDelta + new Vector2(newWidth - size.x, newHeight - size.y);
        
        return true;
    }

    void PlaceComponents()
    {
        RoboComponent[] all = FindObjectsOfType<RoboComponent>();
        foreach (RoboComponent c in all)
        {
            PlaceComponent(c, false);
        }
    }

    public bool PlaceComponent(RoboComponent component, bool animated)
    {
        // The component's current cell is tried first, so components keep their spots across
        // resizes while they still fit.
        if (IsEmptyForComponent(component.x, component.y, component))
        {
            component.Set(component.x, component.y, false);
            if (animated)
            {
                component.AnimateDrag(false, true);
            }
            TakeCells(component);
            return true;
        }
        // The bounds stop where the component's full width and height still fit: a 2x1 component
        // on a 5-wide grid tries x 0 to 3.
        for (int y = 0; y < height_ - (component.height - 1); y++)
        {
            for (int x = 0; x < width_ - (component.width - 1); x++)
            {
                if (IsEmptyForComponent(x, y, component))
                {
                    component.Set(x, y, false);
                    if (animated)
                    {
                        component.AnimateDrag(false, true);
                    }
                    TakeCells(component);
                    return true;
                }
            }
        }
        return false;
    }

    public void TakeCells(RoboComponent component)
    {
        SetCells(component.x, component.y, component.width, component.height, true);
    }

    public void FreeCells(RoboComponent component)
    {
        SetCells(component.x, component.y, component.width, component.height, false);
    }

    void SetCells(int x, int y, int width, int height, bool value)
    {
        // Clamped to the grid, so taking or freeing a component that overhangs the edge stays
        // inside the array.
        for (int yy = y; yy < y + height && yy < height_; yy++)
        {
            for (int xx = x; xx < x + width && xx < width_; xx++)
            {
                cells[yy, xx] = value;
            }
        }
    }

    public bool IsEmptyForComponent(int x, int y, RoboComponent component)
    {
        // Any part outside the grid counts as not empty.
        if (x < 0 || y < 0 || x + component.width > width_ || y + component.height > height_)
        {
            return false;
        }
        for (int yy = y; yy < y + component.height; yy++)
        {
            for (int xx = x; xx < x + component.width; xx++)
            {
                if (cells[yy, xx])
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Searches outward from (x, y) in growing steps and writes the first free spot into the
    /// component's x and y, without taking cells or moving the component.
    /// </summary>
    public bool FindNearestEmpty(int x, int y, RoboComponent component)
    {
        int[,] coos1 = new int[,] {
            { 1, 0 },
            { 0, -1 },
            { -1, 0 },
            { 0, 1 },
        };

        int[,] coos2 = new int[,] {
            { 0, 1 },
            { 1, 0 },
            { 0, -1 },
            { -1, 0 },
        };

        // Steps run up to width_ - 1, so how far the search reaches depends on the column count.
        for (int step = 0; step < width_; step++)
        {
            for (int n = 0; n <= step; n++)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Example: step 0 tries (0,0) four times. Step 1 with n 0 tries offsets (1,0),
                    // (0,1), (-1,0), (0,-1), then with n 1 tries (1,1), (-1,1), (-1,-1), (1,-1).
                    int xx = coos1[i, 0] * step + coos1[i, 1] * n;
                    int yy = coos2[i, 0] * step + coos2[i, 1] * n;
                    if (IsEmptyForComponent(x + xx, y + yy, component))
                    {
                        component.x = x + xx;
                        component.y = y + yy;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void ComponentToGrid(RoboComponent component, out int x, out int y)
    {
        RectTransform rt = component.GetComponent<RectTransform>();

        Vector3 pos = transform.InverseTransformPoint(rt.position);

        // Example: with cellSize 196 and grid xMin -490, a 392-wide component at local x 10 gives
        // (10 + 490 - 196) / 196 = 1.55, which rounds to column 2.
        x = Mathf.RoundToInt((pos.x - rectTransform.rect.xMin - rt.rect.width / 2) / cellSize);
        y = Mathf.RoundToInt((pos.y - rectTransform.rect.yMin - rt.rect.height / 2) / cellSize);

        // Clamping keeps the whole footprint inside the grid; for example, a 2-wide component on 5
        // columns gets at most column 3.
        x = Mathf.Clamp(x, 0, width_ - component.width);
        y = Mathf.Clamp(y, 0, height_ - component.height);
    }

    public Vector2 GridToComponent(RoboComponent component, int x, int y)
    {
        RectTransform rt = component.GetComponent<RectTransform>();
        
        Vector2 pos;

        // Inverse of ComponentToGrid: returns the component's center in the grid's local space.
        pos.x = rectTransform.rect.xMin + x * cellSize + rt.rect.width / 2;
        pos.y = rectTransform.rect.yMin + y * cellSize + rt.rect.height / 2;

        return pos;
    }

    public bool StartDrag()
    {
        // Only one drag runs at a time; a second StartDrag returns false until EndDrag.
        if (drag)
        {
            return false;
        }
        drag = true;
        highlight.gameObject.SetActive(true);
        playButton.SetActive(false);
        return true;
    }

    public void EndDrag()
    {
        if (!drag)
        {
            return;
        }
        drag = false;
        highlight.gameObject.SetActive(false);
        playButton.SetActive(true);
    }

    public void HightlightComponent(RoboComponent component, int x, int y)
    {
        Color color = component.color;
        color.a = 0.5f;
        highlight.GetComponent<UnityEngine.UI.Image>().color = color;

        // The highlight is larger than the footprint by highlightSize - cellSize: with 196 and
        // 208, a 2x1 component gets a 404x208 highlight.
        highlight.sizeDelta = new Vector2(highlightSize - cellSize + component.width * cellSize, highlightSize - cellSize + component.height * cellSize);

        highlight.localPosition = GridToComponent(component, x, y);
    }
}
