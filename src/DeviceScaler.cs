/*
 * On Awake, decides from the screen's physical diagonal whether the device is small. If it is, the
 * code sets the canvas reference height, scales the listed transforms up uniformly and raises
 * onSmallScreen. The static helpers can also be queried by other code at any time.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class DeviceScaler:MonoBehaviour {

    public Transform[] transformsToScale;
    public UnityEvent onSmallScreen;
    public float smallScreenHeight = 1080;
    public float smallScale = 1.5f;

    void Awake()
    {
        var canvasScaler = GetComponent<CanvasScaler>();
        // Vector2 is a struct, so this is a copy and must be written back to the CanvasScaler at
        // the end.
        var referenceResolution = canvasScaler.referenceResolution;
        if (SmallScreen)
        {
            Debug.Log("small screen " + DeviceDiagonalSizeInInches());
            referenceResolution.y = smallScreenHeight;
            foreach (var item in transformsToScale)
            {
                // Unity's bool conversion skips null or destroyed entries in the array.
                if (item)
                {
                    item.localScale = new Vector3(smallScale, smallScale, smallScale);
                }
            }
            if (onSmallScreen != null)
            {
                onSmallScreen.Invoke();
            }
        }
        // Runs on both paths; on large screens it writes back the unchanged value.
        canvasScaler.referenceResolution = referenceResolution;
    }



    public static bool SmallScreen
    {
        //just checks if the device is at most 6.5 inches big. iphone 6 = 4.7; iphone 6 + = 5.5; ipad mini = 8
        get
        {
            return DeviceDiagonalSizeInInches() <= 6.5f;
        }
    }

    /// <summary>
    /// Pixels divided by dots per inch give inches, e.g. 750x1334 at 326 dpi is about 2.30 by 4.09
    /// inches, a 4.69 inch diagonal.
    /// </summary>
    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        return diagonalInches;
    }

}
