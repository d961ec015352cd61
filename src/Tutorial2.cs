/*
 * Builds the second tutorial as a chain of scenario steps over a project loaded from streaming
 * assets. The learner colours a light, points the program at it, moves it into the driving state,
 * and links four states into a loop. Then they add and tune a blink, delete two sound actions,
 * re-add them from the toolbox and link turning to driving. Most steps look up their scene objects
 * lazily in one delegate, which the other delegates of that step then read. Several completion
 * checks repair a misplaced drop instead of failing, so the tutorial can always go on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using HandAnimation = Scenario.HandAnimation;

public class Tutorial2 : Tutorial
{
    /// <summary>
    /// Toolbox entry that the first drag is shown from; the hand moves from it to a point 600 units
    /// to the side.
    /// </summary>
    public GameObject lightCreator;
    /// <summary>
    /// Toolbox entry that the blink drag starts from, inside the Lights category that is
    /// highlighted just before.
    /// </summary>
    public GameObject blinkCreator;

    /// <summary>
    /// Retries SetupScenario once per frame, yielding before each attempt, until it returns true.
    /// </summary>
    IEnumerator SetupCoroutine()
    {
        do
            yield return null;
        while (!SetupScenario());
    }

    /// <summary>
    /// Reads the named XML from the streaming assets folder, deserializes it as a ProjectCodeXml
    /// and hands it to the workspace. For a file path the work finishes before the first yield. For
    /// a URL it waits on the request, so the project loads some frames later.
    /// </summary>
    IEnumerator OpenTutorial(string name)
    {
        var path = Path.Combine(Application.streamingAssetsPath, name);
        string contents = null;

        // check if path is a URL
        if (path.Contains("://"))
        {
            // Streaming assets can be a URL rather than a file path (Android's jar: path, for
            // instance), and File cannot read those.
            var www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            contents = www.downloadHandler.text;
            www.Dispose();
        }
        else contents = File.ReadAllText(path);

        // Any parse or load exception is caught here, so the coroutine ends without rethrowing.
        try
        {
            var serializer = new XmlSerializer(typeof(ProjectCodeXml));
            var result = (ProjectCodeXml)serializer.Deserialize(new StringReader(contents));
            workspace.LoadProject(result);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Only queues steps; nothing here waits for the player. The order of calls is the order the
    /// player meets them. Each step's lookup delegate finds objects in the loaded project, so the
    /// project must contain the named actions. The First calls below throw if it doesn't.
    /// </summary>
    protected override bool SetupScenario()
    {
        // Load the tutorial
        StartCoroutine(OpenTutorial("Tutorial2.xml"));

        // Category 1 holds the light creator; the half-second delay gives the highlight time to
        // show before the drag hint.
        scenario.AddStep(() =>
        {
            dock.HightlightCategory(1);
        });
        scenario.AddDelayStep(0.5f);

        // Show from toolbox to light creator
        ShowFromToTarget(() => lightCreator, new Vector3(600f, 0), delegate
        {
            EnableContainers(false);
        }, delegate
        {
            EnableContainers(true);
        }, delegate
        {
            // Done once a LightDataHolder exists and its Action sits in some container, i.e. the
            // new light was dropped into a state.
            var holder = FindObjectOfType<LightDataHolder>();
            if (holder != null)
                return holder.GetComponent<Action>().container != null;
            return false;
        });

        // pick a colour for the light
        ShowSettings(FindObjectOfType<LightDataHolder>);
        {
            // Assigned by the step's second delegate; the filter, check and hand animation all
            // dereference it, so they rely on that lookup having run first.
            LightSettings settings = null;
            scenario.AddStep(
                (o, e) => (settings.colorWheel.gameObject.IsInHierarchy(o)),
                () => { settings = FindObjectOfType<LightSettings>(); },
                () => { },
                () => { return !Input.GetMouseButton(0) && settings.colorWheel.value != Color.white; },
                () => new HandAnimation[]
                {
                    HandAnimation.Place(settings.colorWheel.gameObject),
                    HandAnimation.Press(),
                    HandAnimation.MoveDelta(new Vector3(0, 50), 0.5f),
                    HandAnimation.Release()
                });
        }
        HideSettings(FindObjectOfType<LightDataHolder>);

        {
            ProgramPointer pointer = null;
            State state = null;
            ShowFromTo(() => (pointer = FindObjectOfType<ProgramPointer>()).gameObject, () => (state = FindObjectOfType<LightDataHolder>().GetComponentInParent<State>()).gameObject,
                null, null, () =>
                {
                    // Done only after the button is released and the state holding the light has a
                    // ProgramPointer among its children.
                    return (!Input.GetMouseButton(0) && state.GetComponentInChildren<ProgramPointer>() != null);
                });
        }
        // The program runs with the pointer on the light state; WaitForStop holds the tutorial
        // until that run ends.
        StartButtonStep(true);
        ProgressStep();
        WaitForStop();

        // Move the light action into the driving state
        {
            // The target is whichever state holds the MoveAction, so the light must end up beside
            // the move.
            var holder = (LightDataHolder)null;
            State state = null;
            ShowFromTo(() => (holder = FindObjectOfType<LightDataHolder>()).gameObject, () => (state = FindObjectOfType<MoveAction>().GetComponentInParent<State>()).gameObject, () =>
            {
                // Containers are switched off with the driving state's container passed in; the
                // next delegate switches them all back on.
                EnableContainers(false, state.GetComponent<ActionContainer>());
            }, () =>
            {
                EnableContainers(true);
            }, () =>
            {
                // Requires the release and the light being a child of the driving state.
                return !Input.GetMouseButton(0) && state.GetComponentInChildren<LightDataHolder>() != null;
            });
        }
        StartButtonStep(true);
        ProgressStep();

        // After the second run stops, the connect tool is turned on for the transition step.
        WaitForStop();
        ConnectButtonStep(true);

        // Show how to connect multiple states
        {
            // Sound actions 0 and 1 mark the first two states. The states holding the move and the
            // turn are the other two. Together they form the loop robot → party → drive → turn →
            // robot.
            State robot = null, party = null, drive = null, turn = null;
            scenario.AddStep((GameObject o, UnityEngine.EventSystems.PointerEventData e) =>
            {
                var transition = TransitionCreator.transition;

                // With no transition being dragged, any of the four states may be pressed. Once a
                // drag starts, only the next state in the loop accepts the pointer. For example, a
                // drag from party can end only on drive.
                if (transition == null)
                {
                    return robot.gameObject.IsInHierarchy(o) ||
                        party.gameObject.IsInHierarchy(o) ||
                        drive.gameObject.IsInHierarchy(o) ||
                        turn.gameObject.IsInHierarchy(o);
                }
                else if (transition.from == robot)
                    return party.gameObject.IsInHierarchy(o);
                else if (transition.from == party)
                    return drive.gameObject.IsInHierarchy(o);
                else if (transition.from == drive)
                    return turn.gameObject.IsInHierarchy(o);
                else if (transition.from == turn)
                    return robot.gameObject.IsInHierarchy(o);

                // A drag from any other state matches no loop edge and is refused.
                return false;
            }, () =>
            {
                // First throws unless sound actions with element numbers 0 and 1 both exist.
                var actions = FindObjectsOfType<SoundAction>();

                robot = actions.First(x => x.elementNumber == 0).GetComponentInParent<State>();
                party = actions.First(x => x.elementNumber == 1).GetComponentInParent<State>();
                drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
            }, () =>
            {
            }, () =>
            {
                // All four directed edges must exist; extra transitions don't stop the step from
                // completing.
                var transitions = FindObjectsOfType<Transition>();

                return transitions.Any(t => t.from == robot && t.to == party) &&
                       transitions.Any(t => t.from == party && t.to == drive) &&
                       transitions.Any(t => t.from == drive && t.to == turn) &&
                       transitions.Any(t => t.from == turn && t.to == robot);
            },
            () => new HandAnimation[]
            {
                HandAnimation.Place(robot.gameObject),
                    HandAnimation.Press(),
                    HandAnimation.Move(party.gameObject, 1.0f),
                    HandAnimation.Move(drive.gameObject, 1.0f),
                    HandAnimation.Move(turn.gameObject, 1.0f),
                    HandAnimation.Move(robot.gameObject, 1.0f),
                    HandAnimation.Release()
            });
        }
        // Connect mode is turned off and the start button is offered; after one second the start
        // step is cleared again.
        ProgressStep();
        ConnectButtonStep(false);
        StartButtonStep(true);
        scenario.AddDelayStep(1.0f);
        StartButtonStep(false);
        // The connect step closed the dock: the blink creator is in the Lights category.
        scenario.AddStep(() =>
        {
            dock.HightlightCategory(1);
        });
        scenario.AddDelayStep(0.5f);

        {
            // The turn state is found when the step begins and reused by all three delegates.
            var turnState = (State)null;
            ShowFromTo(() => (blinkCreator), () => (turnState = FindObjectOfType<TurnAction>().GetComponentInParent<State>()).gameObject, () =>
            {
                EnableContainers(false, turnState.GetComponent<ActionContainer>());
            }, () =>
            {
                EnableContainers(true);
            }, () =>
            {
                // Once released, a blink dropped in another container is moved into the turn
                // state, so the step never fails on placement.
                var holder = FindObjectOfType<BlinkDataHolder>();
                // Unity's bool test is false both for null and for a destroyed holder.
                if (!holder) return false;
                if (Input.GetMouseButton(0)) return false;

                // The holder's action is moved into the turn state's container only when it landed
                // somewhere else; a correct drop is left untouched.
                var currentContainer = holder.GetComponent<Action>().container;
                var turnContainer = turnState.GetComponent<ActionContainer>();
                if (currentContainer != turnContainer)
                {
                    var action = holder.GetComponent<Action>();
                    currentContainer.UnpinAction(action);
                    turnContainer.PinAction(action);
                }

                return true;
            });
        }
        ProgressStep();

        ShowSettings(FindObjectOfType<BlinkDataHolder>);
        {
            // Set by the second delegate; the filter lets the player touch only the colour wheel
            // and the two sliders.
            BlinkSettings settings = null;
            scenario.AddStep(
                (o, e) => (settings.colorWheel.gameObject.IsInHierarchy(o) || settings.slider.gameObject.IsInHierarchy(o) || settings.frequencySlider.gameObject.IsInHierarchy(o)),
                () => { settings = FindObjectOfType<BlinkSettings>(); },
                () => { },
                () =>
                {
                    // Needs the button up, a non-white colour, and both sliders above 1. For
                    // example, a slider at 14 with frequency 3 passes, and the slider is then
                    // clamped to 10.
                    if (!Input.GetMouseButton(0) && settings.colorWheel.value != Color.white &&
                    settings.slider.value > 1 && settings.frequencySlider.value > 1)
                    {
                        if (settings.slider.value > 10) // usability cheat
                            settings.slider.value = 10;
                        return true;
                    }
                    else return false;
                },
                () => new HandAnimation[]
                {
                    HandAnimation.Place(settings.colorWheel.gameObject),
                        HandAnimation.Press(),
                        HandAnimation.MoveDelta(new Vector3(0, 50), 0.5f),
                        HandAnimation.Release(),
                        HandAnimation.Place(settings.slider.handle.gameObject),
                        HandAnimation.Press(),
                        HandAnimation.Move(settings.slider.gameObject, 0.5f),
                        HandAnimation.Release(),
                        HandAnimation.Place(settings.frequencySlider.handle.gameObject),
                        HandAnimation.Press(),
                        HandAnimation.Move(settings.frequencySlider.gameObject, 0.5f),
                        HandAnimation.Release()
                });
        }
        HideSettings(FindObjectOfType<BlinkDataHolder>);
        StartButtonStep(true);
        ProgressStep();
        scenario.AddDelayStep(1.0f);
        StartButtonStep(false);
        // The delete tool is on for the next step only.
        DeleteButtonStep(true);

        // Delete the ellipse of soundaction
        {
            // These two references turn null by Unity's rules once the actions are destroyed,
            // which is how the step detects deletion.
            Action ellipseOfSoundAction = null;
            Action eyesOfSoundAction = null;
            scenario.AddStep((GameObject o, UnityEngine.EventSystems.PointerEventData e) =>
            {
                // Only a sound action that still exists can be pressed; a deleted one drops out of
                // the filter.
                return (ellipseOfSoundAction && ellipseOfSoundAction.gameObject.IsInHierarchy(o)) ||
                    (eyesOfSoundAction && eyesOfSoundAction.gameObject.IsInHierarchy(o));
            }, () =>
            {
                var actions = FindObjectsOfType<SoundAction>();

                ellipseOfSoundAction = actions.First(x => x.elementNumber == 0);
                eyesOfSoundAction = actions.First(x => x.elementNumber == 1);
            }, () =>
            {
            }, () =>
            {
                // Completes only after both sound actions are gone.
                return ellipseOfSoundAction == null && eyesOfSoundAction == null;
            },
            () =>
            {
                // The hand hint is rebuilt from what remains. With both actions present it presses
                // the first and drags to the second. With only the eyes action left it just
                // presses and releases on it.
                var actions = new List<HandAnimation>();

                actions.Add(HandAnimation.Place(ellipseOfSoundAction ? ellipseOfSoundAction.gameObject : eyesOfSoundAction.gameObject));
                actions.Add(HandAnimation.Press());

                if (ellipseOfSoundAction && eyesOfSoundAction)
                    actions.Add(HandAnimation.Move(eyesOfSoundAction.gameObject, 1.0f));

                actions.Add(HandAnimation.Release());

                return actions.ToArray();
            });
        }

        ProgressStep();
        DeleteButtonStep(false);
        scenario.AddStep(() =>
        {
            dock.HightlightCategory(0);
        });
        scenario.AddDelayStep(0.5f);

        // select the sound creators
        {
            // Category 0 was highlighted just above; the creator with element index 0 that builds
            // a SoundAction supplies the first sound again.
            ObjectCreator creator = null;
            State turnState = null;
            ShowFromTo(() => (creator = FindObjectsOfType<ObjectCreator>().First(
                                        x => x.elementIndex == 0 && x.prefab.GetComponent<SoundAction>() != null)).gameObject, () => (turnState = FindObjectOfType<TurnAction>().GetComponentInParent<State>()).gameObject, () =>
                                        {
                                            EnableContainers(false, turnState.GetComponent<ActionContainer>());
                                            // Vertical drag events and the enclosing ScrollRect
                                            // are disabled so the drag moves the new action
                                            // instead of scrolling the toolbox. Both are restored
                                            // by the next delegate.
                                            creator.verticalDragEvent = false;
                                            creator.GetComponentInParent<ScrollRect>().enabled = false;
                                        }, () =>
                                        {
                                            EnableContainers(true);
                                            creator.verticalDragEvent = true;
                                            creator.GetComponentInParent<ScrollRect>().enabled = true;
                                        }, () =>
                                        {
                                            // Looks up the newly created sound action with element
                                            // number 0, since the earlier one was deleted.
                                            var actions = FindObjectsOfType<SoundAction>();

                                            var ellipseOfSoundAction = actions.FirstOrDefault(x => x.elementNumber == 0);

                                            // Waits for the release, then for the action to exist,
                                            // before touching containers.
                                            if (Input.GetMouseButton(0)) return false;
                                            if (!ellipseOfSoundAction) return false;

                                            var currentContainer = ellipseOfSoundAction.container;
                                            var turnContainer = turnState.GetComponent<ActionContainer>();
                                            // A sound dropped outside the turn state is moved
                                            // there, so placement never fails the step.
                                            if (currentContainer != turnContainer)
                                            {
                                                currentContainer.UnpinAction(ellipseOfSoundAction);
                                                turnContainer.PinAction(ellipseOfSoundAction);
                                            }

                                            return true;
                                        });
        }

        {
            // Same pattern for element index 1, whose sound belongs in the driving state instead
            // of the turn state.
            ObjectCreator creator = null;
            State state = null;
            ShowFromTo(() => (creator = FindObjectsOfType<ObjectCreator>().First(
                                        x => x.elementIndex == 1 && x.prefab.GetComponent<SoundAction>() != null)).gameObject, () => (state = FindObjectOfType<MoveAction>().GetComponentInParent<State>()).gameObject, () =>
                                        {
                                            EnableContainers(false, state.GetComponent<ActionContainer>());
                                            creator.verticalDragEvent = false;
                                            creator.GetComponentInParent<ScrollRect>().enabled = false;
                                        }, () =>
                                        {
                                            EnableContainers(true);
                                            creator.verticalDragEvent = true;
                                            creator.GetComponentInParent<ScrollRect>().enabled = true;
                                        }, () =>
                                        {
                                            var actions = FindObjectsOfType<SoundAction>();

                                            // FirstOrDefault gives null until the new action
                                            // exists, and the check below then returns false
                                            // rather than throwing.
                                            var eyesOfSoundAction = actions.FirstOrDefault(x => x.elementNumber == 1);

                                            if (Input.GetMouseButton(0)) return false;
                                            if (!eyesOfSoundAction) return false;

                                            var currentContainer = eyesOfSoundAction.container;
                                            var drivingContainer = state.GetComponent<ActionContainer>();
                                            if (currentContainer != drivingContainer)
                                            {
                                                currentContainer.UnpinAction(eyesOfSoundAction);
                                                drivingContainer.PinAction(eyesOfSoundAction);
                                            }

                                            return true;
                                        });
        }
        ConnectButtonStep(true);

        // Show how to connect to a new state
        {
            // Only one transition is taught here: from the turn state to the driving state.
            State drive = null, turn = null;
            scenario.AddStep((o, e) =>
            {
                var transition = TransitionCreator.transition;

                // Before a drag only the turn state accepts the pointer; during a drag only the
                // driving state does.
                if (transition == null)
                {
                    return turn.gameObject.IsInHierarchy(o);
                }
                else return drive.gameObject.IsInHierarchy(o);
            }, () =>
            {
                drive = FindObjectOfType<MoveAction>().GetComponentInParent<State>();
                turn = FindObjectOfType<TurnAction>().GetComponentInParent<State>();
            }, () =>
            {
            }, () =>
            {
                // Done as soon as any transition runs from turn to drive.
                return FindObjectsOfType<Transition>().Any(t => t.from == turn && t.to == drive);
            },
            () => new HandAnimation[]
            {
                HandAnimation.Place(turn.gameObject),
                    HandAnimation.Press(),
                    HandAnimation.Move(drive.gameObject, 1.0f),
                    HandAnimation.Release()
            });
        }
        ConnectButtonStep(false);
        StartButtonStep(true);
        ProgressStep();

        // The base class result becomes this method's result, which is what SetupCoroutine waits
        // on.
        return base.SetupScenario();
    }
}
