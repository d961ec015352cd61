/*
 * Shows this object only while the robot configuration enables some module of the given type at
 * index 1 or higher, and re-checks on every configuration change.
 */
using UnityEngine;

public class TriggerIndexVisible : MonoBehaviour
{
    public ModuleType type;

    private void Start()
    {
        // Deactivating does not call OnDestroy, so the handler stays subscribed and can show the
        // object again.
        RoboInterface.RoboConfigurationEvent += ConfigurationChanged;
        ConfigurationChanged(RoboInterface.config);
    }

    private void OnDestroy()
    {
        RoboInterface.RoboConfigurationEvent -= ConfigurationChanged;
    }

    private void ConfigurationChanged(byte[] config)
    {
        // Index 0 is never checked. A module counts only when all bits of its mask are set in
        // configInt.
        for (int i = 1; i < Module.NumberForType(type); i++)
        {
            long bit = Module.BitmaskForType(type, i);
            if ((RoboInterface.configInt & bit) == bit)
            {
                gameObject.SetActive(true);
                return;
            }
        }
        
        gameObject.SetActive(false);
    }
}
