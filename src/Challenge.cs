/*
 * Runs a coding challenge. Start loads the challenge XML into the workspace and keeps its state
 * plugins and transitions as a hidden reference solution, with the ProgramPointer's State as the
 * start. It then loads the previous challenge's saved solution into the workspace and starts the
 * preview. Run briefly swaps the user's objects for the reference ones so the workspace builds and
 * runs the reference program, then swaps back. CompareSolution walks the reference and user state
 * graphs together depth-first, matching actions and transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;

public class Challenge : MonoBehaviour {
    public int challengeIndex;

    WorkspaceCode workspace;

    StatePlugin[] solution;

    State start;

    public const string ChallengeFolder = "/Challenges/";

    public const string SolutionFolder = "/Solutions/";

    /// <summary>
    /// Maps each user state to the service id of the reference state it was first paired with, so
    /// one user state cannot stand for two different services.
    /// </summary>
    Dictionary<State, int> translation = new Dictionary<State, int>();

    /// <summary>
    /// Reference states already visited, which ends the walk on loops.
    /// </summary>
    HashSet<State> mark = new HashSet<State>();

    Transition[] transitions;

    public int rewards;

    /// <summary>
    /// Bitmask of category buttons this challenge enables, bit i for button i; 31 enables buttons 0
    /// to 4.
    /// </summary>
    public int availableCategories = 31;

    /// <summary>
    /// Bitmask of sound creators shown, by element index; 255 shows indices 0 to 7.
    /// </summary>
    public int availableSounds = 255;

    /// <summary>
    /// URL-style paths are fetched with UnityWebRequest and other paths are read from disk. A
    /// failed parse is ignored, and action still runs.
    /// </summary>
    IEnumerator Load(string path, System.Action action) {
        string contents = null;

        if (path.Contains("://")) {
            var www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            contents = www.downloadHandler.text;
            www.Dispose();
        } else {
            contents = File.ReadAllText(path);
        }

        try {
            XmlSerializer ser = new XmlSerializer(typeof(ProjectCodeXml));
            var xml = (ProjectCodeXml) ser.Deserialize(new StringReader(contents));
            workspace.LoadProject(xml);
        } catch (Exception) {
        }

        if (action != null) {
            action();
        }
    }

    /// <summary>
    /// Creates the solutions folder if needed; index 2 gives
    /// &lt;persistentDataPath&gt;/Solutions/Solution2.xml.
    /// </summary>
    public static string PathForSolution(int index) {
        string folder = Application.persistentDataPath + SolutionFolder;

        Directory.CreateDirectory(folder);

        return folder + "Solution" + index + ".xml";
    }

    void LoadChallenge(int index, System.Action action) {
        StartCoroutine(Load(Application.streamingAssetsPath + ChallengeFolder + "Challenge" + index + ".xml", action));
    }

    void LoadSolution(int index, System.Action action) {
        StartCoroutine(Load(PathForSolution(index), action));
    }

    void Start() {
        workspace = FindObjectOfType<WorkspaceCode>();

        LoadChallenge(challengeIndex, () => {
            // These arrays are captured right after the challenge load and become the reference
            // solution.
            solution = FindObjectsOfType<StatePlugin>();
            transitions = FindObjectsOfType<Transition>();

            var pointer = FindObjectOfType<ProgramPointer>();
            this.start = pointer.GetComponentInParent<State>();

            // Disable the solution for now.
            foreach (var plugin in solution) {
                plugin.gameObject.SetActive(false);
            }

            foreach (var transition in transitions) {
                transition.gameObject.SetActive(false);
            }

            // Challenges after the first start from the user's saved solution to the previous
            // challenge.
            if (challengeIndex > 0) {
                LoadSolution(challengeIndex - 1, null);
            }

            // Starts the reference preview running.
            FindObjectOfType<ChallengeSelector>().TogglePreview();
        });
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so these are the user's objects while the
    /// reference is hidden. Hiding the user's objects, showing the reference, building and then
    /// restoring, in that order, makes BuildAndRun see only the reference program.
    /// </summary>
    public void Run() {
        var plugins = FindObjectsOfType<StatePlugin>();
        // This local shadows the field, so the reference transitions are reached through
        // this.transitions.
        var transitions = FindObjectsOfType<Transition>();

        foreach (var plugin in plugins) {
            plugin.gameObject.SetActive(false);
        }

        foreach (var transition in transitions) {
            transition.gameObject.SetActive(false);
        }

        // Activate the solution.
        foreach (var plugin in solution) {
            plugin.gameObject.SetActive(true);
        }

        foreach (var transition in this.transitions) {
            transition.gameObject.SetActive(true);
        }

        workspace.BuildAndRun();

        foreach (var plugin in plugins) {
            plugin.gameObject.SetActive(true);
        }

        foreach (var transition in transitions) {
            transition.gameObject.SetActive(true);
        }

        // Deactivate the solution.
        foreach (var plugin in solution) {
            plugin.gameObject.SetActive(false);
        }

        foreach (var transition in this.transitions) {
            transition.gameObject.SetActive(false);
        }
    }

    public void Stop() {
        RoboInterface.SetRunCommand(0);
    }

    /// <summary>
    /// Clears any previous comparison state. Without a ProgramPointer the user has no start state,
    /// and the result is false.
    /// </summary>
    public bool CompareSolution() {
        translation.Clear();
        mark.Clear();

        var pointer = FindObjectOfType<ProgramPointer>();
        if (!pointer) return false;

        return CompareSolutionDFS(this.start, pointer.GetComponentInParent<State>());
    }

    /// <summary>
    /// A user state seen for the first time takes the reference state's service id. If it is met
    /// again beside a reference state with another id (mapped to 3, now paired with 5), the check
    /// fails.
    /// </summary>
    bool CompareSolutionDFS(State sstate, State ustate) {
        var sservice = sstate.GetComponent<StatePlugin>().Service.Id;
        var uservice = -1;

        if (translation.ContainsKey(ustate)) {
            uservice = translation[ustate];
        } else {
            // Their sservice comes from the solution
            uservice = translation[ustate] = sservice;
        }

        if (sservice != uservice) return false;

        // This check comes after the service test so that revisits still verify the pairing, while
        // each reference state's actions and outs are compared only once.
        if (mark.Contains(sstate)) return true;
        mark.Add(sstate);

        var sactions = sstate.GetComponent<ActionContainer>();
        var uactions = ustate.GetComponent<ActionContainer>();

        // Every reference action carrying a DataHolder needs some user action whose DataHolder it
        // Equals; extra user actions are allowed.
        foreach (var saction in sactions.Actions) {
            var sdata = saction.GetComponent<DataHolder>();
            if (!sdata) continue;

            var found = false;
            foreach (var uaction in uactions.Actions) {
                var udata = uaction.GetComponent<DataHolder>();

                if (sdata.Equals(udata)) {
                    found = true;
                    break;
                }
            }

            if (!found) return false;
        }

        // A user transition matches when both transitions have no triggers or both start with the
        // same trigger type. The first match decides, since a failed recursion returns false
        // without trying other user transitions.
        foreach (var stransition in sstate.outs) {
            var found = false;
            foreach (var utransition in ustate.outs) {
                // Transition: triggers
                if ((stransition.Triggers.Count == 0 && utransition.Triggers.Count == 0) ||
                    (stransition.Triggers.Count > 0 && utransition.Triggers.Count > 0 &&
                     stransition.Triggers[0].type == utransition.Triggers[0].type)) {
                    if (CompareSolutionDFS(stransition.to, utransition.to)) {
                        found = true;
                        break;
                    } else return false;
                }
            }

            if (!found) return false;
        }

        return true;
    }
}
