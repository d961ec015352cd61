/*
 * Holds the edge direction of a line tracker trigger. It shows the direction as an obstacle or
 * no-obstacle icon, saves it as an XML attribute, and sends it to the robot with the trigger's
 * element number when the state machine trigger is set up.
 */
using UnityEngine;
using System.Xml.Serialization;

public class LinetrackerTriggerDataHolder : DataHolder
{
    public UnityEngine.UI.Image icon;
    public Sprite obstacle;
    public Sprite noObstacle;

    bool rising_;

    public bool rising
    {
        get { return rising_; }
        // The setter keeps the icon in step; rising shows noObstacle.
        set { icon.sprite = value ? noObstacle : obstacle; rising_ = value; }
    }

    public override StateMachine.Trigger GetStateMachineTrigger()
    {
        return new StateMachine.Trigger( ( int id ) => {
            // The flag is sent as 1 for rising and 0 otherwise.
            RoboInterface.Robo_1_1_SetLinetrackerTrigger( id, trigger.elementNumber, rising ? 1 : 0 );
        } );
    }

    public override TriggerXml CreateTriggerXml()
    {
        return new LinetrackerTriggerXml { type = trigger.type, index = trigger.elementNumber, rising = rising_ };
    }

    public override void ReadTriggerXml (TriggerXml xml)
    {
        base.ReadTriggerXml (xml);
        LinetrackerTriggerXml temp = (LinetrackerTriggerXml)xml;
        // Going through the setter also refreshes the icon after loading.
        rising = temp.rising;
    }

    public class LinetrackerTriggerXml : TriggerXml {
        [XmlAttribute("rising")]
        public bool rising;
    }
}
