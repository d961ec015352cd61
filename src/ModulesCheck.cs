/*
 * Shows a panel that lists the modules a scenario requires, marks which ones are connected, and
 * holds the Scenario until the player continues. On every configuration event it refreshes the
 * module sprites. If any required module is missing, it opens the panel, disables the scenario and
 * makes the button non-interactive. Continue re-enables the scenario and closes the panel.
 * PlaceElements lays out the active module icons every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModulesCheck : MonoBehaviour {

	public GameObject content;
	public UnityEngine.UI.Image[] modules = new UnityEngine.UI.Image[18];
	public RectTransform container;
	public float spacing = 0;

	public Button button;

	[Module]
	public long requirement = 0;

	public Sprite moduleOn;
	public Sprite moduleOff;

	Scenario scenario;

	void Start () {
		// The scenario must be found before the first RoboConfigurationChanged call below, because
		// that call may disable it.
		scenario = FindObjectOfType<Scenario>();
		content.SetActive(false);
		for (int i = 0; i < modules.Length; i++) {
			if (modules[i]) {
				// Slot i is shown only when bit i of requirement is set.
				modules[i].gameObject.SetActive((1<<i & requirement) != 0);
			}
		}
		RoboInterface.RoboConfigurationEvent += RoboConfigurationChanged;
		RoboConfigurationChanged(RoboInterface.config);
		PlaceElements();
	}

	void OnDestroy() {
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationChanged;
	}

	void RoboConfigurationChanged(byte[] config) {	
		bool connected = (RoboInterface.configInt & requirement) == requirement;
		if (! connected) {
			content.SetActive(true);
			scenario.enabled = false;
		}
		for (int i = 0; i < modules.Length; i++) {
			if (modules[i]) {
				modules[i].sprite = ((1<<i & RoboInterface.configInt) == 0) ? moduleOff : moduleOn;
			}
		}
		button.interactable = connected;
	}

	void Update () {
		PlaceElements();
	}

	/// <summary>
	/// With 7 active children, the top row takes indexes 0 to 3 at x = (index - 1.5) * spacing, and
	/// the bottom row takes indexes 4 to 6 at -spacing, 0 and spacing. Four or fewer children sit
	/// in one row at y = 0.
	/// </summary>
	void PlaceElements() {
		int activeModules = 0;
		foreach (Transform child in container) {
			if (child.gameObject.activeSelf) {
				activeModules++;
			}
		}
		int index = 0;
		foreach (Transform child in container) {
			if (child.gameObject.activeSelf) {
				Vector3 position = new Vector3();
				if (activeModules > 4) {
					if (index < activeModules / 2f) {
						position.x = (index - (Mathf.Ceil(activeModules / 2f) - 1) / 2f) * spacing;
						position.y = spacing / 2f;
					} else {
						position.x = ((index - Mathf.Ceil(activeModules / 2f)) - (Mathf.Floor(activeModules / 2f) - 1) / 2f) * spacing;
						position.y = -spacing / 2f;
					}
				} else {
					position.x = (index - (activeModules - 1) / 2f) * spacing;
				}
				child.localPosition = position;
				index++;
			}
		}
	}

	public void Continue() {
		scenario.enabled = true;
		content.SetActive(false);
	}
}
