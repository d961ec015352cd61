/*
 * Lists the robot's IR codes: Awake subscribes to RoboInterface's static events and requests the
 * list, which refreshes the elements when it arrives; RecordIr disables the record control until
 * IrRecordedEvent fires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IrsContainer : ElementContainer
{
    public Selectable record;

    private void Awake()
    {
        RoboInterface.IrsEvent += RefreshElements;
        RoboInterface.IrRecordedEvent += IrRecorded;
        RoboInterface.RequestIrs();
    }

    private void OnDestroy()
    {
        // The events are static, so without unsubscribing they would keep calling this destroyed
        // object.
        RoboInterface.IrsEvent -= RefreshElements;
        RoboInterface.IrRecordedEvent -= IrRecorded;
    }

    private void IrRecorded() { record.interactable = true; }


    public void RecordIr()
    {
        RoboInterface.RecordIrs();

        record.interactable = false;
	}

    public override void ElementRemoved(ObjectCreator creator)
    {
        // The robot numbers IR codes from 1, as PlayIr sends them.
        RoboInterface.DeleteIr((byte)(creator.elementIndex + 1));
    }
}
