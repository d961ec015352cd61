/*
 * Spawns a hint from the prefab and sets it to follow the given target.
 */
using UnityEngine;

public class HintController : MonoBehaviour
{
    public Hint hintPrefab;
    public void AddHint(string text, float width, float height, float x, float y, Vector2 offset, RectTransform target)
    {
        Hint hint = Instantiate(hintPrefab);
        hint.SetHint(text, width, height, x, y, offset, target);
    }
}
