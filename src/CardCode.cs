/*
 * Project card for a saved code project. Assigning xml stores the project and switches on
 * indicator objects in modules for each action and trigger type the project uses. The button
 * handlers load, rename or delete that project through ProjectCodeController and ProjectCode.
 * Appearing and removal share one 0.2-second tween of scale and alpha, and the card's CanvasGroup
 * is non-interactable while it runs. Removal also has the attached Chaser destroy its target
 * before the card destroys itself.
 */
using DigitalRuby.Tween;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardCode : DataHolder {
    public InputField name;

    public Text date;

    public RawImage preview;

    public GameObject[] modules;

    public RectTransform cross;

    ProjectCodeXml xml_;

    ProjectCodeController controller;

    CanvasGroup canvasGroup;

    /// <summary>
    /// Each assignment runs ActivateModules, so the value must be non-null and carry states and
    /// transitions.
    /// </summary>
    public ProjectCodeXml xml {
        get { return xml_; }
        set {
            xml_ = value;
            ActivateModules();
        }
    }

    /// <summary>
    /// Modules are only ever turned on here, so an assignment never hides indicators switched on
    /// earlier. Indices reach 17, plus action.index offsets, and modules must be at least that
    /// long.
    /// </summary>
    void ActivateModules() {
        foreach (var state in xml_.states) {
            foreach (var action in state.actions) {
                switch (action.type) {
                    // Indexed types are offset by their action index: a motor with index 2 lights
                    // modules[3], a servo with index 1 lights modules[6], and a light or blink
                    // with index 0 lights modules[7]. Unknown types are ignored.
                    case "motor": modules[1 + action.index].SetActive(true); break;
                    case "drive": modules[1].SetActive(true); modules[2].SetActive(true); break;
                    case "servo": modules[5 + action.index].SetActive(true); break;
                    case "turn": modules[1].SetActive(true); modules[2].SetActive(true); break;
                    case "light":
                    case "blink": modules[7 + action.index].SetActive(true); break;
                    case "screen": modules[9].SetActive(true); break;
                    case "sound": modules[0].SetActive(true); break;
                    case "standby": modules[0].SetActive(true); break;
                    case "photo": modules[11].SetActive(true); break;
                    case "signal": modules[10].SetActive(true); break;
                }
            }
        }
        foreach (var transition in xml_.transitions) {
            // Only the first trigger of a transition picks its indicator, and transitions without
            // triggers are skipped.
            if (transition.triggers.Count == 0) continue;
            switch (transition.triggers[0].type) {
                case "clicked": modules[12].SetActive(true); break;
                case "light": modules[14].SetActive(true); break;
                case "temperature": modules[15].SetActive(true); break;
                case "obstacle": modules[16].SetActive(true); break;
                case "motion": modules[17].SetActive(true); break;
            }
        }
    }
    /// <summary>
    /// Looked up in Awake so that LoadProject and Animate can use them; FindObjectOfType returns an
    /// active ProjectCodeController in the scene.
    /// </summary>
    void Awake() {
        controller = FindObjectOfType<ProjectCodeController>();

        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetName(string name) {
        this.name.text = name;
    }

    public void SetDate(DateTime date) {
        // The date label is optional, and the date is written as day, full month name and year.
        if (this.date)
            this.date.text = date.ToString("dd MMMMM yyyy");
    }

    public void SetPreview(Texture preview) {
        if (preview == null) {
            // If we do not have a preview, hide it.
            this.preview.gameObject.SetActive(false);
        } else {
            this.preview.texture = preview;
        }
    }

    public void LoadProject() {
        controller.LoadProject(xml);
    }

    public void RenameProject() {
        name.interactable = true;
        name.Select();
    }

    public void EndRenamingProject() {
        // An empty name puts back the stored project name and skips the rename.
        if (name.text.Length == 0) {
            name.text = xml.name;
            return;
        }

        ProjectCode.Rename(xml, name.text);
    }

    /// <summary>
    /// Removes both the project file and the .png preview stored beside it, drops the path from the
    /// controller's list, then animates the card away.
    /// </summary>
    public void DeleteProject() {
        File.Delete(xml.path);
        File.Delete(xml.path + ".png");
        ProjectCodeController.RemovePath(xml.path);
        Destroy();
    }

    public void Destroy() {
        GetComponent<Chaser>().DestroyTarget();

        // Shrinks and fades from 1 to 0, and destroys the card's GameObject only when the tween
        // completes.
        Animate(1, 0, () => Destroy(gameObject));
    }

    public void ShowAnimation() {
        Animate(0, 1);
    }

    /// <summary>
    /// Scale on all three axes and alpha follow the same eased value. Interaction is re-enabled and
    /// action is run only on completion.
    /// </summary>
    void Animate(float start, float end, System.Action action = null) {
        canvasGroup.interactable = false;
        TweenFactory.Tween(this, start, end, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue, t.CurrentValue);
            canvasGroup.alpha = t.CurrentValue;
        }, t => {
            canvasGroup.interactable = true;
            if (action != null) action();
        });
    }

    /// <summary>
    /// Tweens the cross from its current scale to full or zero size, so a repeated call starts from
    /// wherever the previous one left it.
    /// </summary>
    public void ShowCross(bool show) {
        TweenFactory.Tween(this, cross.localScale, show ? new Vector3(1, 1, 1) : Vector3.zero, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            cross.localScale = t.CurrentValue;
        });
    }
}
