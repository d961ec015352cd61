/*
 * Swaps the target image to the gray sprite whenever the robot configuration fails this object's
 * ModuleRequirement, and back to the original sprite when it is met.
 */
using UnityEngine;
using UnityEngine.UI;

public class Grayer : MonoBehaviour
{
    public Image target;
    public Sprite gray;

    Sprite original;
    ModuleRequirement requirement;

    void Start()
    {
        original = target.sprite;
        requirement = GetComponent<ModuleRequirement>();
        RoboInterface.RoboConfigurationEvent += RoboConfigurationChanged;
        // Runs once at start, so the image matches the current configuration before any event.
        RoboConfigurationChanged(RoboInterface.config);
    }

    void OnDestroy()
    {
        RoboInterface.RoboConfigurationEvent -= RoboConfigurationChanged;
    }

    void RoboConfigurationChanged(byte[] config)
    {
        target.sprite = requirement.Meet ? original : gray;
    }
}
