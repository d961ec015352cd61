/*
 * Project card for a saved live project, with no module indicators. It holds a ProjectLiveXml and
 * routes load, rename and delete to ProjectLiveController and ProjectLive. Appearing and removal
 * use a 0.2-second scale-and-alpha tween that blocks interaction until it finishes. Removal also
 * has the attached Chaser destroy its target before the card destroys itself.
 */
using DigitalRuby.Tween;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CardLive : MonoBehaviour {
    public InputField name;

    public Text date;

    public RawImage preview;

    public GameObject[] modules;

    public RectTransform cross;

    ProjectLiveXml xml_;

    ProjectLiveController controller;

    CanvasGroup canvasGroup;

    public ProjectLiveXml xml {
        get { return xml_; }
        set {
            xml_ = value;
        }
    }

    void Awake() {
        controller = FindObjectOfType<ProjectLiveController>();

        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void SetName(string name) {
        // The name field is optional here; without one the update is skipped.
        if (this.name)
            this.name.text = name;
    }

    public void SetDate(System.DateTime date) {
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
        // Empty input restores the stored name instead of renaming.
        if (name.text.Length == 0) {
            name.text = xml.name;
            return;
        }

        ProjectLive.Rename(xml, name.text);
    }

    public void DeleteProject() {
        // Deletes the project file and its .png preview, removes its path from the controller,
        // then animates the card away.
        File.Delete(xml.path);
        File.Delete(xml.path + ".png");
        ProjectLiveController.RemovePath(xml.path);
        Destroy();
    }

    public void Destroy() {
        GetComponent<Chaser>().DestroyTarget();

        Animate(1, 0, () => Destroy(gameObject));
    }

    public void ShowAnimation() {
        Animate(0, 1);
    }

    /// <summary>
    /// Interaction stays off from the start of the tween until it completes, and the optional
    /// action runs after interaction is restored.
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

    public void ShowCross(bool show) {
        // Starting from the current scale lets a reversed call take over midway; no completion
        // callback is passed.
        TweenFactory.Tween(this, cross.localScale, show ? new Vector3(1, 1, 1) : Vector3.zero, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            cross.localScale = t.CurrentValue;
        }, null);
    }
}
