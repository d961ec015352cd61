/*
 * Builds tutorial scenarios from reusable steps on the inherited scenario. Each helper registers a
 * step with a filter taking the pointed-at object and its event data, start and end actions, a
 * completion test and a hand animation or highlighted transforms. Targets are resolved when a step
 * starts, not when it is added, so later steps can refer to objects that earlier steps created.
 * Start finds the dock, workspace and progress bar and leaves the background tap disabled until a
 * step added in SetupScenario enables it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Tutorial : ScenarioHelper
{
    public GameObject backButton;
    public GameObject background;
    public GameObject targetGraphic;
    public GameObject startButton;
    public GameObject connectButton;
    public GameObject deleteButton;
    
    protected Dock dock;
    protected WorkspaceCode workspace;
    protected TutorialProgressBar progressBar;

    protected override void Start()
    {
        base.Start();
        dock = FindObjectOfType<Dock>();
        workspace = FindObjectOfType<WorkspaceCode>();
        progressBar = FindObjectOfType<TutorialProgressBar>();
        scenario.alwaysAllow = new GameObject[] { backButton, background };
        background.GetComponent<TapTrigger>().enabled = false;
    }

    protected override bool SetupScenario()
    {
        var tutorial = TutorialSelector.current;
        if (tutorial >= 0)
        {
            scenario.AddStep(() =>
            {
                // Only the first completion of a tutorial sets animateBadge. The preference
                // "tutorial" plus the index (e.g. "tutorial3") is then marked 1, and the selection
                // is cleared to -1.
                if (PlayerPrefs.GetInt("tutorial" + tutorial, 0) == 0)
                {
                    TutorialProjects.animateBadge = tutorial;
                }

                PlayerPrefs.SetInt("tutorial" + tutorial, 1);
                PlayerPrefs.Save();
                TutorialSelector.current = -1;

                WorkspaceCode.projectChanged = true;
            });           
        }
        scenario.AddStep(() =>
        {
            background.GetComponent<TapTrigger>().enabled = true;
        });
        
        return base.SetupScenario();
    }

    protected void StartButtonStep(bool run)
    {
        // Accepts only objects inside startButton and completes once the workspace's running state
        // equals run.
        scenario.AddStep((o, _) => startButton.IsInHierarchy(o), () => { }, () => { },
            () => run ? workspace.Running : !workspace.Running,
            null,
            () => new[] {startButton.transform});
    }

    protected void ConnectButtonStep(bool connect)
    {
        scenario.AddStep((o, _) => connectButton.IsInHierarchy(o), () => { }, () => { },
            () => connect ? TransitionCreator.createMode : !TransitionCreator.createMode,
            null,
            () => new[] {connectButton.transform});
    }

    protected void DeleteButtonStep(bool delete)
    {
        scenario.AddStep((o, _) => deleteButton.IsInHierarchy(o), () => { }, () => { },
            () => delete ? EraserTool.eraseMode : !EraserTool.eraseMode,
            null,
            () => new[] {deleteButton.transform});
    }

    protected void WaitForStop()
    {
        // The filter rejects every object, so the step only waits for the workspace to stop.
        scenario.AddStep((o, _) => false, () => { }, () => { }, () => !workspace.Running);
    }

    protected void ShowFromTo(Func<GameObject> a, Func<GameObject> b, System.Action start, System.Action end,
        Func<bool> predicate)
    {
        GameObject ga = null, gb = null;
        scenario.AddStep((o, e) =>
            {
                // Objects inside ga are accepted with eligibleForClick cleared. Any other object
                // is rejected.
                if (ga.IsInHierarchy(o))
                {
                    e.eligibleForClick = false;
                    return true;
                }
                return false;
            },
            () =>
            {
                // ga and gb are resolved here, when the step starts. The filter and hand animation
                // read them only afterwards.
                ga = a();
                gb = b();
                if (start != null) start();
            }, end, predicate,
            () => new[]
            {
                Scenario.HandAnimation.Place(ga), Scenario.HandAnimation.Press(), Scenario.HandAnimation.Move(gb, 1),
                Scenario.HandAnimation.Release()
            });
    }

    protected void ShowFromToTarget(Func<GameObject> a, Vector3 position, System.Action start, System.Action end, Func<bool> predicate)
    {
        // The target position is set when the step starts, so steps sharing targetGraphic each
        // show their own.
        ShowFromTo(a, () => targetGraphic, () =>
        {
            targetGraphic.transform.localPosition = position;
            targetGraphic.SetActive(true);
            if (start != null) start();
        }, () =>
        {
            targetGraphic.SetActive(false);
            if (end != null) end();
        }, predicate);
    }

    protected void ShowSettings<T>(Func<T> init) where T : MonoBehaviour
    {
        T target = null;
        scenario.AddStep((o, e) =>
        {
            // Clearing pointerDrag on every event means no drag handler receives it. Only objects
            // inside target are accepted.
            e.pointerDrag = null;
            return target.gameObject.IsInHierarchy(o);
        }, () =>
        {
            target = init();
        }, () => { }, 
        () => FindObjectOfType<SettingsCode>() != null, 
        null, () => new[] { target.transform });

        // A half-second pause follows the settings appearing.
        scenario.AddDelayStep(0.5f);
    }

    protected void HideSettings<T>(Func<T> init) where T : MonoBehaviour
    {
        T target = null;
        SettingsCode settings = null;
        scenario.AddStep((o, _) =>
        {
            // Before the step starts, settings is null and nothing is accepted. Afterwards only
            // the Window and Destroy children of the settings' parent are accepted.
            if (settings == null) return false;
            return settings.transform.parent.Find("Window").gameObject.IsInHierarchy(o) ||
                   settings.transform.parent.Find("Destroy").gameObject.IsInHierarchy(o);
        }, () =>
        {
            target = init();
            // The step completes once this settings object is destroyed, since Unity's == treats a
            // destroyed object as null.
            settings = FindObjectOfType<SettingsCode>();
        },
        () =>
        {

        }, () => settings == null, null, () => new[] { target.transform });
    }

    protected void EnableContainers(bool enable, ActionContainer except = null)
    {
        var containers = FindObjectsOfType<ActionContainer>();
        foreach (var container in containers)
        {
            if (container != except)
                container.enabled = enable;
        }
    }

    protected void ConnectStates(Func<State[]> states)
    {
        State[] s = null;
        scenario.AddStep((o, _) =>
        {
            // While no transition is being drawn, any state in the chain is accepted. Once one
            // starts from s[i], only s[i + 1] is, and a transition from the last state or from
            // outside the chain accepts nothing.
            Transition t = TransitionCreator.transition;
            if (t == null)
            {
                return s.Any(x => x.gameObject.IsInHierarchy(o));
            }
            else
            {
                for (int i = 0; i < s.Length - 1; i++)
                {
                    if (t.from == s[i])
                    {
                        return s[i + 1].gameObject.IsInHierarchy(o);
                    }
                }
            }

            return false;
        }, () =>
        {
            s = states();
        }, () => { },
        () =>
        {
            // Completes only when every consecutive pair is linked in order. For states A, B, C it
            // needs A to B and B to C.
            var transitions = FindObjectsOfType<Transition>();
            for (int i = 0; i < s.Length - 1; i++)
            {
                if (!transitions.Any(t => t.from == s[i] && t.to == s[i + 1])) return false;
            }

            return true;
        }, () =>
        {
            var list = new List<Scenario.HandAnimation>();
            // The hand presses on the first state and moves through each following one before
            // releasing.
            list.Add(Scenario.HandAnimation.Place(s[0].gameObject));
            list.Add(Scenario.HandAnimation.Press());
            for (int i = 1; i < s.Length; i++)
            {
                list.Add(Scenario.HandAnimation.Move(s[i].gameObject, 1));
            }
            list.Add(Scenario.HandAnimation.Release());
            return list.ToArray();
        });
    }

    protected void ProgressStep()
    {
        // The total grows as soon as the step is added. The current count rises only when the step
        // runs.
        progressBar.IncreaseTotal();
        scenario.AddStep(() =>
        {
            progressBar.IncreaseCurrent();
        });
    }
}
