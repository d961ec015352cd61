/*
 * Grows an indicator bar as tutorial steps complete, out of a total counted beforehand, and shows
 * a full marker at the end.
 */
using UnityEngine;

public class TutorialProgressBar : MonoBehaviour
{
    public RectTransform indicator;
    public RectTransform full;

    private int total = 0, current = 0;

	void Start()
    {
	}

    void UpdateProgress(float progress)
    {
        Debug.Log(((RectTransform)indicator.parent).rect.width);
        // The indicator's right offset is (parent width − indicator height) × (progress − 1). For
        // a 500-wide parent, a 20-high indicator and half progress, this gives −240; at full
        // progress it gives 0.
        indicator.offsetMax = new Vector2((((RectTransform)indicator.parent).rect.width - indicator.rect.height) * (progress - 1f), 0);
        full.gameObject.SetActive(Mathf.Approximately(progress, 1));
    }

    public void IncreaseTotal()
    {
        total++;
    }

    public void IncreaseCurrent()
    {
        current++;
        // The ratio uses float division; total must be counted up before the first call.
        UpdateProgress(current / (float)total);
    }
}
