/*
 * Holds a Font reference set in the Inspector; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FontChanger : MonoBehaviour {
    public Font font;
}
