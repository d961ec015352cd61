/*
 * Limits how many times a transition can fire. Each state machine trigger built from it counts
 * down from limit and shows remaining/limit on a label. It stops being possible at zero, and the
 * label resets to full on Dispose. The limit is saved as one XML attribute.
 */
using System.Xml.Serialization;
using UnityEngine;

public class LimiterTriggerDataHolder : DataHolder
{
    public UnityEngine.UI.Text label;
    int limit_ = 3;

    public int limit
    {
        get { return limit_; }
        // The label is reset to full (limit/limit) whenever the limit changes.
        set { limit_ = value; label.text = limit + "/" + limit; }
    }

    public override void RefreshService( StateService service )
    {				
    }

    class StateMachineTrigger : StateMachine.Trigger
    {
        LimiterTriggerDataHolder dh;

        int remain;

        /// <summary>
        /// Passing null means no robot command is sent; the condition is checked in code each
        /// frame.
        /// </summary>
        public StateMachineTrigger( LimiterTriggerDataHolder dh ) : base( null )
        {
            this.dh = dh;
            // Each trigger instance starts its own countdown, so building a new state machine
            // restores the full count.
            remain = dh.limit;
            dh.label.text = remain + "/" + dh.limit;
        }

        ~StateMachineTrigger()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // Restores the label to full after the run ends.
            dh.label.text = dh.limit + "/" + dh.limit;
        }

        public override void Set()
        {
            base.Set();
        }

        public override bool CheckCondition()
        {
            // Uses up one count the first time the source state's action is done. The done flag
            // stops repeat counts until the trigger is set again. With limit 3, the third firing
            // leaves 0 and IsPossible turns false.
            if( !done && ((StateMachine.State)State.Target).IsDone() && remain > 0 )
            {
                --remain;
                dh.label.text = remain + "/" + dh.limit;
                done = true;
            }
            return base.CheckCondition();
        }

        public override bool IsPossible()
        {
            return remain > 0;
        }
    }


    public override StateMachine.Trigger GetStateMachineTrigger()
    {
        return new StateMachineTrigger( this );
    }

    public override TriggerXml CreateTriggerXml()
    {
        return new LimiterTriggerXml { type = trigger.type, limit = limit_ };
    }

    public override void ReadTriggerXml(TriggerXml xml)
    {
        // Only the limit is read; base.ReadTriggerXml is not called here.
        LimiterTriggerXml temp = (LimiterTriggerXml)xml;
        limit = temp.limit;
    }

    public class LimiterTriggerXml : TriggerXml {
        [XmlAttribute("limit")]
        public int limit;
    }
}
