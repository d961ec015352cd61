/*
 * Builds a guided tutorial from steps queued on the inherited scenario. The user drags two sound
 * actions into the program and runs it, then links their states in both directions, adds and
 * configures drive and turn actions, and loops them together. Two highlighted transitions are then
 * deleted. SetupScenario queues all steps once; most steps find their scene objects inside their
 * own delegates and share them through captured locals. Those locals are filled by each step's
 * second delegate, so its (o, e) check, completion check and hand animation rely on that delegate
 * having run first. ShowHand replaces the queue with a single step that points at the back button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tutorial whose steps are all queued in SetupScenario; driveCreator and turnCreator are the drag
/// sources for the drive and turn actions, and story2 is activated at the end on a first launch.
/// </summary>
public class Tutorial1 : Tutorial
{
    public GameObject movementCategory;

    public GameObject driveCreator;
    public GameObject turnCreator;

    public GameObject story1;
    public GameObject story2;

    public void FinishStory()
    {
        // The opening step's completion check reads this flag, and FinishStory is the only code
        // shown that sets it.
        storyFinished = true;
    }

    private bool storyFinished;

    /// <summary>
    /// Queues every step in a fixed order and returns base.SetupScenario(); it returns false early
    /// only when no slot-0 creator with a SoundAction prefab exists, in which case no step is
    /// queued at all.
    /// </summary>
    protected override bool SetupScenario()
    {
        // Unlike later steps, the first creator is looked up immediately, while SetupScenario
        // runs, not inside a step delegate.
        ObjectCreator[] creators = FindObjectsOfType<ObjectCreator>();
        {
            // Picks the creator in slot 0 whose prefab carries a SoundAction; any other creator
            // returns false from the predicate.
            ObjectCreator creator = creators.FirstOrDefault(x =>
            {
                if (x.elementIndex != 0)
                    return false;
                return x.prefab.GetComponent<SoundAction>() != null;
            });

            if (creator == null)
                return false;

            // Opening step: the (o, e) check accepts everything, there is no setup or exit
            // delegate, and it completes once FinishStory has set storyFinished.
            scenario.AddStep((o, e) => true,
                null,
                null,
                () => storyFinished);

            // Highlights dock category 0, then waits half a second before the drag step begins.
            scenario.AddStep(() => { dock.HightlightCategory(0); });
            scenario.AddDelayStep(0.5f);

            // Only objects inside the creator's own hierarchy pass this check.
            scenario.AddStep(
                (o, e) =>
                {
                    if (creator.gameObject.IsInHierarchy(o))
                        return true;
                    return false;
                },
                () =>
                {
                    // The target graphic marks the drop point at local (-300, 200). The creator's
                    // Animator, vertical-drag handling and enclosing ScrollRect are switched off
                    // so the creator stays in place for the duration of the step.
                    targetGraphic.SetActive(true);
                    targetGraphic.transform.localPosition = new Vector3(-300, 200);
                    creator.GetComponent<Animator>().enabled = false;
                    creator.verticalDragEvent = false;
                    creator.GetComponentInParent<UnityEngine.UI.ScrollRect>().enabled = false;
                },
                () =>
                {
                    // Reverses every change the second delegate made, restoring the creator's
                    // Animator, vertical drag and ScrollRect.
                    targetGraphic.SetActive(false);
                    creator.GetComponent<Animator>().enabled = true;
                    creator.verticalDragEvent = true;
                    creator.GetComponentInParent<UnityEngine.UI.ScrollRect>().enabled = true;
                },
                () =>
                {
                    // Completes once at least one Action exists in the scene and the first one
                    // found has a container, meaning it was dropped into the program.
                    Action[] results = FindObjectsOfType<Action>();
                    if (results.Length > 0 && results[0].container != null)
                        return true;
                    else
                        return false;
                },
                () => new[]
                {
                    Scenario.HandAnimation.Place(creator.gameObject),
                    Scenario.HandAnimation.Press(),
                    Scenario.HandAnimation.Move(targetGraphic, 1),
                    Scenario.HandAnimation.Release(),
                });
        }

        StartButtonStep(true);
        ProgressStep();
        WaitForStop();

        {
            // Second sound creator, slot 1. It uses the same freeze, restore and hand-animation
            // pattern as the first, but its drop target sits at local (300, 200).
            ObjectCreator[] secondCreators = FindObjectsOfType<ObjectCreator>();
            ObjectCreator creator = secondCreators.First(x =>
            {
                if (x.elementIndex != 1)
                    return false;
                return x.prefab.GetComponent<SoundAction>() != null;
            });

            if (creator == null)
                return false;

            scenario.AddStep(
                (o, e) =>
                {
                    if (creator.gameObject.IsInHierarchy(o))
                        return true;
                    return false;
                },
                () =>
                {
                    targetGraphic.SetActive(true);
                    targetGraphic.transform.localPosition = new Vector3(300, 200);
                    creator.GetComponent<Animator>().enabled = false;
                    creator.verticalDragEvent = false;
                    creator.GetComponentInParent<UnityEngine.UI.ScrollRect>().enabled = false;
                },
                () =>
                {
                    targetGraphic.SetActive(false);
                    creator.GetComponent<Animator>().enabled = true;
                    creator.verticalDragEvent = true;
                    creator.GetComponentInParent<UnityEngine.UI.ScrollRect>().enabled = true;
                },
                () =>
                {
                    Action[] results = FindObjectsOfType<Action>();
                    // Needs more than one Action, so the first dropped action alone does not
                    // complete this step.
                    if (results.Length > 1 && results[0].container != null)
                        return true;
                    else
                        return false;
                },
                () => new[]
                {
                    Scenario.HandAnimation.Place(creator.gameObject),
                    Scenario.HandAnimation.Press(),
                    Scenario.HandAnimation.Move(targetGraphic, 1),
                    Scenario.HandAnimation.Release(),
                });

        }

        ConnectButtonStep(true);

        {
            // Filled by the step's second delegate. Until it runs they are null, and the check and
            // hand animation below would dereference null.
            State robot = null;
            State party = null;

            // A press may start on the robot state at any time. The party state is accepted only
            // while e.pointerPress is set, that is, when a press is already under way, so the user
            // must drag from robot and release on party.
            scenario.AddStep((o, e) =>
            {
                if (robot.gameObject.IsInHierarchy(o))
                    return true;
                if (e.pointerPress != null
                    && party.gameObject.IsInHierarchy(o))
                    return true;

                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                // robot is the State enclosing the SoundAction with elementNumber 0, and party the
                // one enclosing elementNumber 1; First throws if either is missing.
                robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
            },
            () =>
            {

            },
            () =>
            {
                // Completes as soon as any Transition leads to party.
                Transition[] transitions = FindObjectsOfType<Transition>();
                foreach (Transition t in transitions)
                {
                    if (t.to == party)
                        return true;
                }
                return false;
            },
            () => new[]
            {
                Scenario.HandAnimation.Place(robot.gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Move(party.gameObject, 1),
                Scenario.HandAnimation.Release(),
            });
        }

        ProgressStep();

        ConnectButtonStep(false);

        {
            ProgramStep step = null;
            // Only the start button is accepted. There is no hand animation; instead the start
            // button and the ProgramStep holding the ProgramPointer are passed as this step's
            // transforms, and the step completes once workspace.Running is true.
            scenario.AddStep((o, e) => startButton.IsInHierarchy(o),
                () =>
                {
                    // The ProgramPointer's enclosing ProgramStep is looked up when the step
                    // starts, so it is the step the pointer sits on at that moment.
                    step = FindObjectOfType<ProgramPointer>().GetComponentInParent<ProgramStep>();
                },
                () =>
                {

                },
                () => workspace.Running,
                null,
                () => new[] { startButton.transform, step.transform }
                );

        }

        WaitForStop();

        ConnectButtonStep(true);

        {
            State robot = null;
            State party = null;

            // Mirror of the earlier connection step: presses may start on party, robot is accepted
            // only mid-press, and completion needs a Transition whose target is robot.
            scenario.AddStep((o, e) =>
            {
                if (party.gameObject.IsInHierarchy(o))
                    return true;
                if (e.pointerPress != null
                    && robot.gameObject.IsInHierarchy(o))
                    return true;

                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
            },
            () =>
            {

            },
            () =>
            {
                Transition[] transitions = FindObjectsOfType<Transition>();
                foreach (Transition t in transitions)
                {
                    if (t.to == robot)
                        return true;
                }
                return false;
            },
            () => new[]
            {
                Scenario.HandAnimation.Place(party.gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Move(robot.gameObject, 1),
                Scenario.HandAnimation.Release(),
            });
        }

        ConnectButtonStep(false);
        StartButtonStep(true);

        // Lets the program run for six seconds before the start-button step is turned off again.
        scenario.AddDelayStep(6);

        StartButtonStep(false);

        ProgressStep();

        // Highlights dock category 2 and pauses half a second before the drive action is dragged
        // in.
        scenario.AddStep(() => { dock.HightlightCategory(2); });
        scenario.AddDelayStep(0.5f);

        {
            // Shared between the second and third delegates. The array captured on setup is the
            // one re-enabled on exit, so containers created during the step stay untouched.
            ActionContainer[] containers = null;

            scenario.AddStep(
                (o, e) =>
                {
                    if (driveCreator.IsInHierarchy(o))
                        return true;
                    return false;
                },
                () =>
                {
                    targetGraphic.SetActive(true);
                    targetGraphic.transform.localPosition = new Vector3(300, -200);
                    driveCreator.GetComponent<Animator>().enabled = false;
                    // Every ActionContainer is disabled while the drive creator is being dragged
                    // to local (300, -200).
                    containers = FindObjectsOfType<ActionContainer>();
                    foreach (ActionContainer a in containers)
                        a.enabled = false;
                },
                () =>
                {
                    targetGraphic.SetActive(false);
                    driveCreator.GetComponent<Animator>().enabled = true;
                    foreach (ActionContainer a in containers)
                        a.enabled = true;
                },
                () =>
                {
                    // Completes when a MoveAction exists and has a container.
                    MoveAction action = FindObjectOfType<MoveAction>();
                    if (action != null && action.container != null)
                        return true;
                    else
                        return false;
                },
                () => new[]
                {
                    Scenario.HandAnimation.Place(driveCreator),
                    Scenario.HandAnimation.Press(),
                    Scenario.HandAnimation.Move(targetGraphic, 1),
                    Scenario.HandAnimation.Release(),
                });
        }

        {
            // Assigned in the second delegate; the check dereferences it, so it must run after
            // that delegate.
            MoveAction action = null;
            scenario.AddStep((o, e) =>
            {
                // Clears e.pointerDrag before answering, so a press on the action does not hand it
                // to a drag handler; the step finishes once a SettingsCode object appears.
                e.pointerDrag = null;
                return action.gameObject.IsInHierarchy(o);
            },
            () =>
            {
                action = FindObjectOfType<MoveAction>();
            },
            () =>
            {

            },
            () => FindObjectOfType<SettingsCode>() != null,
            null,
            () => new[] { action.transform }
            );
        }

        // Half-second pause before the distance slider is used.
        scenario.AddDelayStep(0.5f);

        {
            DriveSettings settings = null; 
            scenario.AddStep((o, e) =>
            {
                // Only the distance slider's handle may be pressed.
                return settings.distanceSlider.handle.gameObject.IsInHierarchy(o);
            },
            () =>
            {
                settings = FindObjectOfType<DriveSettings>();
            },
            () =>
            {

            },
            () =>
            {
                // Completes only after the mouse button is up with the slider at 20 or more, and
                // then snaps it to exactly 20. For example, a release at 27 leaves 20; a release
                // at 18 keeps the step waiting.
                if (!Input.GetMouseButton(0)
                    && settings.distanceSlider.value >= 20)
                {
                    settings.distanceSlider.value = 20;
                    return true;
                }

                return false;
            },
            () => new[]
            {
                Scenario.HandAnimation.Place(settings.distanceSlider.handle.gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.MoveDelta(new Vector3(0, 100), 0.5f, settings.distanceSlider.gameObject),
                Scenario.HandAnimation.Release(),
            });
        }

        {
            MoveAction action = null;
            SettingsCode settings = null;

            // settings is null until the second delegate runs, so nothing is accepted before that.
            // Afterwards only the "Window" or "Destroy" children of the settings' parent pass.
            scenario.AddStep((o, e) =>
            {
                if (settings == null)
                    return false;
                return settings.transform.parent.Find("Window").gameObject.IsInHierarchy(o)
                    || settings.transform.parent.Find("Destroy").gameObject.IsInHierarchy(o);
            },
            () =>
            {
                action = FindObjectOfType<MoveAction>();
                settings = FindObjectOfType<SettingsCode>();
            },
            () =>
            {

            },
            () => settings == null,
            null,
            () => new[] { action.transform }
            );
        }

        {
            // The user drags the program pointer onto the state that holds the MoveAction.
            ProgramPointer pointer = null;
            State state = null;

            scenario.AddStep((o, e) => pointer.gameObject.IsInHierarchy(o),
                () =>
                {
                    pointer = FindObjectOfType<ProgramPointer>();
                    state = (FindObjectOfType<MoveAction>()).GetComponentInParent<State>();
                },
                () =>
                {

                },
                () => !Input.GetMouseButton(0)
                    && state.GetComponentInChildren<ProgramPointer>() != null,
                () => new[]
                {
                    Scenario.HandAnimation.Place(pointer.gameObject),
                    Scenario.HandAnimation.Press(),
                    Scenario.HandAnimation.Move(state.gameObject, 1),
                    Scenario.HandAnimation.Release(),
                });
        }

        // Runs the program with the new drive action before the turn action is introduced.
        StartButtonStep(true);
        ProgressStep();
        WaitForStop();

        {
            // Same pattern as the drive drag, with the turn creator and a drop target at local
            // (-300, -200).
            ActionContainer[] containers = null;

            scenario.AddStep(
                (o, e) =>
                {
                    if (turnCreator.IsInHierarchy(o))
                        return true;
                    return false;
                },
                () =>
                {
                    targetGraphic.SetActive(true);
                    targetGraphic.transform.localPosition = new Vector3(-300, -200);
                    turnCreator.GetComponent<Animator>().enabled = false;
                    containers = FindObjectsOfType<ActionContainer>();
                    foreach (ActionContainer a in containers)
                        a.enabled = false;
                },
                () =>
                {
                    targetGraphic.SetActive(false);
                    turnCreator.GetComponent<Animator>().enabled = true;
                    foreach (ActionContainer a in containers)
                        a.enabled = true;
                },
                () =>
                {
                    // Completes when a TurnAction exists and has a container.
                    TurnAction action = FindObjectOfType<TurnAction>();
                    if (action != null && action.container != null)
                        return true;
                    else
                        return false;
                },
                () => new[]
                {
                    Scenario.HandAnimation.Place(turnCreator),
                    Scenario.HandAnimation.Press(),
                    Scenario.HandAnimation.Move(targetGraphic, 1),
                    Scenario.HandAnimation.Release(),
                });
        }

        {
            // Same as the drive step: the drag target is cleared on each check, and the step
            // finishes once a SettingsCode window exists.
            TurnAction action = null;
            scenario.AddStep((o, e) =>
            {
                e.pointerDrag = null;
                return action.gameObject.IsInHierarchy(o);
            },
            () =>
            {
                action = FindObjectOfType<TurnAction>();
            },
            () =>
            {

            },
            () => FindObjectOfType<SettingsCode>() != null,
            null,
            () => new[] { action.transform }
            );
        }

        // Waits 0.6 seconds before the turn settings are used.
        scenario.AddDelayStep(0.6f);

        {
            TurnSettings settings = null;
            scenario.AddStep((o, e) =>
            {
                // Only the child named "Round Handle" may be pressed; the hand animation moves it
                // toward the child "Target 90".
                return settings.transform.FindInChildren("Round Handle").gameObject.IsInHierarchy(o);
            },
            () =>
            {
                settings = FindObjectOfType<TurnSettings>();
            },
            () =>
            {

            },
            () =>
            {
                // Completes once the mouse is up and the round slider's magnitude is at least 15,
                // in either direction. For example, -30 passes, 10 does not, and unlike the
                // distance slider the value is not snapped.
                if (!Input.GetMouseButton(0)
                    && Mathf.Abs(settings.roundSlider.value) >= 15)
                {
                    return true;
                }

                return false;
            },
            () => new[]
            {
                Scenario.HandAnimation.Place(settings.transform.FindInChildren("Round Handle").gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Move(settings.transform.FindInChildren("Target 90").gameObject, 1),
                Scenario.HandAnimation.Release(),
            });
        }

        {
            // Closing the turn settings works like closing the drive settings: only Window or
            // Destroy is accepted, and the step ends when the SettingsCode is gone.
            TurnAction action = null;
            SettingsCode settings = null;

            scenario.AddStep((o, e) =>
            {
                if (settings == null)
                    return false;
                return settings.transform.parent.Find("Window").gameObject.IsInHierarchy(o)
                    || settings.transform.parent.Find("Destroy").gameObject.IsInHierarchy(o);
            },
            () =>
            {
                action = FindObjectOfType<TurnAction>();
                settings = FindObjectOfType<SettingsCode>();
            },
            () =>
            {

            },
            () => settings == null,
            null,
            () => new[] { action.transform }
            );
        }

        ConnectButtonStep(true);

        {
            State robot = null;
            State party = null;
            State drive = null;
            State turn = null;

            // Requires transitions in both directions between the drive and turn states; the hand
            // animation drags from drive to turn and back to drive.
            scenario.AddStep((o, e) =>
            {
                // The static TransitionCreator.transition is read on each check. When it is null,
                // a new connection may start on drive or turn; once one starts from drive only
                // turn is accepted, and from turn only drive.
                Transition transition = TransitionCreator.transition;
                if (transition == null)
                    return drive.gameObject.IsInHierarchy(o)
                        || turn.gameObject.IsInHierarchy(o);

                if(transition.from == drive)
                    return turn.gameObject.IsInHierarchy(o);
                if (transition.from == turn)
                    return drive.gameObject.IsInHierarchy(o);

                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
            },
            () =>
            {

            },
            () =>
            {
                Transition[] transitions = FindObjectsOfType<Transition>();
                // Both directions must exist; a single drive-to-turn link does not complete the
                // step.
                return transitions.Any(t => t.from == drive && t.to == turn)
                    && transitions.Any(t => t.from == turn && t.to == drive);
            },
            () => new[]
            {
                Scenario.HandAnimation.Place(drive.gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Move(turn.gameObject, 1),
                Scenario.HandAnimation.Move(drive.gameObject, 1),
                Scenario.HandAnimation.Release(),
            });
        }

        ConnectButtonStep(false);
        StartButtonStep(true);

        // Runs the looped program for one second.
        scenario.AddDelayStep(1);

        StartButtonStep(false);
        ConnectButtonStep(true);
        {
            // Each call passes a delegate that returns the pair of states to link, first turn and
            // robot, then party and drive. The FindObjectOfType lookups run whenever that delegate
            // is invoked, so they see the actions the user created in earlier steps.
            ConnectStates(() =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                State robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                State party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                State drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                State turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
                return new[] { turn, robot };
            });
            ConnectStates(() =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                State robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                State party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                State drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                State turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
                return new[] { party, drive };
            });
        }

        ProgressStep();
        ConnectButtonStep(false);

        {
            // Blink step: the (o, e) check always returns false, so nothing passes it during the
            // animation.
            State robot = null;
            State party = null;
            Transition transition1 = null;
            Transition transition2 = null;
            float end = 0;

            scenario.AddStep((o, e) =>
            {
                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                State drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                State turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
                // The two highlighted transitions are party-to-robot and turn-to-drive; First
                // throws if either has not been created.
                transition1 = FindObjectsOfType<Transition>().First(t => t.from == party && t.to == robot);
                transition2 = FindObjectsOfType<Transition>().First(t => t.from == turn && t.to == drive);
                // The blink lasts pi seconds from the moment the step starts.
                end = Time.time + Mathf.PI;
            },
            () =>
            {
                // The exit delegate resets all three parts of both transitions to white, whatever
                // colour the blink reached.
                transition1.transform.Find("Start").GetComponent<UnityEngine.UI.Image>().color = Color.white;
                transition1.transform.Find("End").GetComponent<UnityEngine.UI.Image>().color = Color.white;
                transition1.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().color = Color.white;
                transition2.transform.Find("Start").GetComponent<UnityEngine.UI.Image>().color = Color.white;
                transition2.transform.Find("End").GetComponent<UnityEngine.UI.Image>().color = Color.white;
                transition2.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().color = Color.white;
            },
            () =>
            {
                // |sin(3x)| repeats every pi/3 seconds, so the pi-second window gives three
                // white-to-red pulses. It begins and ends at white because sin(3*pi) and sin(0)
                // are both 0.
                float blink = Mathf.Abs(Mathf.Sin((end - Time.time) * 3));
                Color col = Color.Lerp(Color.white, Color.red, blink);

                transition1.transform.Find("Start").GetComponent<UnityEngine.UI.Image>().color = col;
                transition1.transform.Find("End").GetComponent<UnityEngine.UI.Image>().color = col;
                transition1.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().color = col;
                transition2.transform.Find("Start").GetComponent<UnityEngine.UI.Image>().color = col;
                transition2.transform.Find("End").GetComponent<UnityEngine.UI.Image>().color = col;
                transition2.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().color = col;

                // The completion check also drives the animation, recolouring each frame until
                // Time.time reaches end.
                return Time.time >= end;
            });
        }

        DeleteButtonStep(true);

        {
            State robot = null;
            State party = null;
            Transition transition = null;

            // Deletes the party-to-robot transition. Unity's bool conversion is false for a
            // destroyed object, so the check accepts only that transition while it exists. The
            // step completes once transition compares equal to null.
            scenario.AddStep((o, e) =>
            {
                if (transition)
                    return transition.gameObject.IsInHierarchy(o);
                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                robot = soundActions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = soundActions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                // Found when the step starts, after the blink step has already shown the user
                // which transition this is.
                transition = FindObjectsOfType<Transition>().First(t => t.from == party && t.to == robot);
            },
            () =>
            {

            },
            () => transition == null,
            () => new[]
            {
                Scenario.HandAnimation.Place(transition.transform.Find("Center").gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Release(),
            });
        }

        {
            State turn = null;
            State drive = null;
            Transition transition = null;

            // Same as the previous deletion, but for the turn-to-drive transition.
            scenario.AddStep((o, e) =>
            {
                if (transition)
                    return transition.gameObject.IsInHierarchy(o);
                return false;
            },
            () =>
            {
                SoundAction[] soundActions = FindObjectsOfType<SoundAction>();
                drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
                transition = FindObjectsOfType<Transition>().First(t => t.from == turn && t.to == drive);
            },
            () =>
            {

            },
            () => transition == null,
            () => new[]
            {
                Scenario.HandAnimation.Place(transition.transform.Find("Center").gameObject),
                Scenario.HandAnimation.Press(),
                Scenario.HandAnimation.Release(),
            });
        }


        ProgressStep();
        DeleteButtonStep(false);
        StartButtonStep(true);

        // Only on a first launch does story2 appear, one second after the final start-button step
        // is queued.
        if (FirstLaunch.FirstTime)
        {
            scenario.AddDelayStep(1);
            scenario.AddStep(()=> { story2.SetActive(true); });
        }

        // The steps queued here come before whatever the base class adds.
        return base.SetupScenario();
    }

    /// <summary>
    /// Starts the coroutine that replaces the tutorial with a back-button hint.
    /// </summary>
    public void ShowHand()
    {
        StartCoroutine(HandCoroutine());
    }

    private IEnumerator HandCoroutine()
    {
        // The steps are replaced only after a five-second wait.
        yield return new WaitForSeconds(5);

        // Drops every queued step so the hint is the only one left.
        scenario.ClearSteps();
        // Accepts any input and never completes, so the hand animation pressing backButton keeps
        // repeating until the scenario is replaced.
        scenario.AddStep((o, e) =>
        {
            return true;
        },
        null,
        null,
        () => false,
        () => new[]
        {
            Scenario.HandAnimation.Place(backButton),
            Scenario.HandAnimation.Press(),
            Scenario.HandAnimation.Release(),
        });

        // Restarts the scenario so the new single step takes effect.
        scenario.StartScenario();
    }
}
