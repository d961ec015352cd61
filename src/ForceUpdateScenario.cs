/*
 * Builds this helper's scenario: show the robot status panel, wait half a second, show the
 * settings panel, wait again, then add a step tied to the USB update object before the base steps.
 */
using UnityEngine;

public class ForceUpdateScenario : ScenarioHelper
{
    public GameObject usbUpdate;
    public GameObject pluggedAndReady;
    public GameObject transferredAndReady;
    public GameObject updatedOk;

    RobotStatus robotStatus;
    CoolSideSettings coolSideSettings;

    protected override void Start()
    {
        // Found before base.Start, so they are assigned before anything it runs.
        robotStatus = FindObjectOfType<RobotStatus>();
        coolSideSettings = FindObjectOfType<CoolSideSettings>();

        base.Start();
    }

    protected override bool SetupScenario()
    {
        scenario.AddStep(() => { robotStatus.Show(true); });
        scenario.AddDelayStep(0.5f);
        scenario.AddStep(() => { coolSideSettings.Show(true); });
        scenario.AddDelayStep(0.5f);
        scenario.AddStep((o, e) => usbUpdate.IsInHierarchy(o), onConditionFailed: () => pluggedAndReady.activeInHierarchy, animations: (() => new Transform[1] { usbUpdate.transform }));
        return base.SetupScenario();
    }
}
