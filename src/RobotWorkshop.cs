/*
 * Lays out the build cards in a two-column scrolling grid and drives the detail view of one
 * selected build. `selected` is -1 in the grid view. `SelectBuild` switches views. In the detail
 * view it zooms and rotates the chosen card, lists the blocks it needs, and animates the slider.
 * Slider changes reach `AssemblyChanged`, then `WorkshopBuild.SetAssembly`, then each
 * `RobotPart.Apply`. Configuration events enable the code button only when all requirement bits
 * are connected.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class RobotWorkshop : MonoBehaviour {
	public GameObject navigation;
	public GameObject backButton;
	public Button codeButton;
	public Slider slider;
	public Text caption;
	public GameObject icon;
	public Text underButton;
	public ScrollRect scrollRect;

	public WorkshopBuild[] builds;
	private Vector3[] positions;

	public GameObject blocks;
	public GameObject motorBlocks;
	public GameObject servoBlocks;
	public GameObject ledBlocks;
	public GameObject matrixBlocks;
	public GameObject irBlocks;
	public GameObject cameraBlocks;
	public GameObject buttonBlocks;
	public GameObject lightsensorBlocks;
	public GameObject meteoBlocks;
	public GameObject ultrasonicBlocks;
	public GameObject motionBlocks;

	public GameObject connectorBlock;
	public GameObject connectorFlat;
	public GameObject connectorLego;
	public GameObject wheelLarge;
	public GameObject wheelSmall;

	public Sprite spriteCode;
	public Sprite spritePlay;

	private Vector3 captionLocalPosition;

	const float WorkshopWidth = 650;
	const float WorkshopHeight = 800;

	// Start is called before the first frame update
	void Start () {
		positions = new Vector3[builds.Length];
		int n = 0;
		for (int i = 0; i < builds.Length; i++) {
			// Only active builds advance `n`, so an inactive build gets the same slot as the next
			// active one. For example, n=0 gives (-325,-400), n=1 gives (325,-400) and n=2 gives
			// (-325,-1200).
			builds[i].transform.localPosition = new Vector3(WorkshopWidth * (n % 2 - 0.5f), -WorkshopHeight * (n / 2 + 0.5f), 0);
			positions[i] = builds[i].transform.localPosition;
			if (builds[i].gameObject.activeSelf) {
				n++;
			}
		}
		// Height counts every build, active or not. For example, five builds give ceil(2.5)=3
		// rows, or 2400 units.
		scrollRect.content.sizeDelta = new Vector2(0, (WorkshopHeight) * Mathf.Ceil(builds.Length / 2.0f));

		// These lines index builds 0 to 4, so the array needs at least five entries.
		builds[0].explodedRotation = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -30, 0);
		builds[1].explodedRotation = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -30, 0);
		builds[2].explodedRotation = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -30, 0);
		builds[3].explodedRotation = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -30, 0);
		builds[4].explodedRotation = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -30, 0);

		builds[0].requirement = Module.BitmaskForType(ModuleType.Button) | Module.BitmaskForType(ModuleType.LedRgb);
		builds[1].requirement = Module.BitmaskForType(ModuleType.Button) | Module.BitmaskForType(ModuleType.Ultrasonic) | Module.BitmaskForType(ModuleType.LedRgb);
		builds[2].requirement = Module.BitmaskForType(ModuleType.Button) | Module.BitmaskForType(ModuleType.Ultrasonic) | Module.BitmaskForType(ModuleType.LedRgb);
		builds[3].requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1) | Module.BitmaskForType(ModuleType.LedRgb);
		builds[4].requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1) | Module.BitmaskForType(ModuleType.Ultrasonic) | Module.BitmaskForType(ModuleType.LedRgb);

		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		captionLocalPosition = caption.transform.localPosition;
	}

	void OnDestroy() {
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
	}

	void RoboConfigurationEvent (byte[] config) {
		if (selected < 0) {
			return;
		}
		if ((builds [selected].requirement & RoboInterface.configInt) == builds [selected].requirement) {
			underButton.text = builds [selected].code ? "(go to code)" : "(go to play)";
			codeButton.interactable = true;
		} else {
			// Counts requirement bits not yet set in `configInt`. For example, three required bits
			// with one connected give "(2 blocks to go)". This branch is reached only with at
			// least one bit missing, so n is never 0 here.
			int n = 0;
			for (int i = 0; i < 64; i++) {
				if ((builds [selected].requirement & (1L << i)) != 0
					&& (RoboInterface.configInt & (1L << i)) == 0) {
					n++;
				}
			}
			underButton.text = "(" + n + " " + (n > 1 ? "blocks" : "block") + " to go)";
			codeButton.interactable = false;
		}
	}

	void RefreshBlocks() {
		WorkshopBuild build = builds[selected];
		long requirement = build.requirement;

		BlocksForRequirement(motorBlocks, ModuleType.Motor, requirement);
		BlocksForRequirement(servoBlocks, ModuleType.Servo, requirement);
		BlocksForRequirement(ledBlocks, ModuleType.LedRgb, requirement);
		BlocksForRequirement(matrixBlocks, ModuleType.LedMatrix, requirement);
		BlocksForRequirement(irBlocks, ModuleType.Ir, requirement);
		BlocksForRequirement(cameraBlocks, ModuleType.Camera, requirement);
		BlocksForRequirement(buttonBlocks, ModuleType.Button, requirement);
		BlocksForRequirement(lightsensorBlocks, ModuleType.Lightsensor, requirement);
		BlocksForRequirement(meteoBlocks, ModuleType.Meteo, requirement);
		BlocksForRequirement(ultrasonicBlocks, ModuleType.Ultrasonic, requirement);
		BlocksForRequirement(motionBlocks, ModuleType.Motion, requirement);

		SetBlock(connectorBlock, build.connectorBlock);
		SetBlock(connectorFlat, build.connectorFlat);
		SetBlock(connectorLego, build.connectorLego);
		SetBlock(wheelLarge, build.wheelLarge);
		SetBlock(wheelSmall, build.wheelSmall);
	}

	void SetBlock(GameObject block, int number) {
		if (number == 0) {
			block.SetActive(false);
		} else {
			block.SetActive(true);
			block.GetComponentInChildren<Text>().text = "x" + number;
		}
	}

	/// <summary>
	/// Counts the indices 0 to `NumberForType(type)`-1 whose mask overlaps the requirement. For
	/// `builds[3]`, motor indices 0 and 1 both match, so the motor block shows "x2". A count of 0
	/// hides the block.
	/// </summary>
	void BlocksForRequirement (GameObject block, ModuleType type, long requirement) {
		int n = 0;
		for (int i = 0; i < Module.NumberForType(type); i++) {
			if ((requirement & Module.BitmaskForType(type, i)) != 0) {
				n++;
			}
		}
		SetBlock (block, n);
	}

	/// <summary>
	/// `lastSelected` keeps the last real selection after returning to the grid, so the slider
	/// tween back to maximum still assembles that build.
	/// </summary>
	int selected = -1;
	int lastSelected;
	public void SelectBuild (int build) {
		if (build == selected) {
			return;
		}
		selected = build;
		if (build >= 0) {
			lastSelected = build;
		}

		scrollRect.enabled = build < 0;

		navigation.SetActive(build < 0);
		backButton.SetActive(build >= 0);
		codeButton.gameObject.SetActive(build >= 0);
		slider.gameObject.SetActive(build >= 0);
		icon.SetActive(build < 0);
		caption.text = build < 0 ? "Robo Workshop" : "Build " + builds [build].title.text;
		caption.transform.localPosition = build < 0 ? captionLocalPosition : new Vector3(0, captionLocalPosition.y, captionLocalPosition.z);

		blocks.SetActive(build >= 0);

		if (build < 0) {
			for (int i = 0; i < builds.Length; i++) {
				builds [i].SetPosition (positions [i]);
				builds [i].SetScale (builds [i].nativeScale);
				builds [i].SetRotation (WorkshopBuild.NativeRotation);
				builds [i].interactable = false;
			}
		} else {
			for (int i = 0; i < builds.Length; i++) {
				// Other cards are pushed three times their grid distance away from the selected
				// one. The selected card's own term is zero, so subtracting the content offset
				// places it at the viewport origin regardless of scrolling.
				builds [i].SetPosition ((positions [i] - positions [build])*3 - scrollRect.content.localPosition);
			}
			builds [build].SetScale (DeviceScaler.SmallScreen ? 0.6f : 0.8f);
			builds [build].SetRotation (builds [build].explodedRotation);
			builds [build].interactable = true;
			// Called after the view change so the button text and interactability reflect the new
			// build's requirement at once.
			RoboConfigurationEvent(null);
			RefreshBlocks();
		}

		// The slider jumps to maximum (assembled), then tweens to minimum (exploded). Returning to
		// the grid tweens it back to maximum.
		if (build >= 0) {
			slider.value = slider.maxValue;
		}
		TweenFactory.Tween (null, slider.value, build < 0 ? slider.maxValue : slider.minValue, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => {
			slider.value = t.CurrentValue;
		}, null);
	}

	public void AssemblyChanged (float factor) {
		if (lastSelected >= 0) {
			// Inverted, so a factor at the slider maximum gives 0 (parts at rest) and a factor at
			// the minimum gives the full spread.
			builds [lastSelected].SetAssembly (slider.maxValue - factor);
		}
	}

	public void StartCode () {
		// Passes the build's own `index` field, not its position in `builds`.
		if (builds[selected].code) {
			GameObject.FindObjectOfType<ProjectCodeController>().LoadCodeWorkshop(builds[selected].index);
		} else {
			GameObject.FindObjectOfType<ProjectCodeController>().LoadPlayWorkshop(builds[selected].index);
		}
	}
}
