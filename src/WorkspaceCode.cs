using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System;
using StateMachine;
using UnityEngine.EventSystems;
using DigitalRuby.Tween;

public class WorkspaceCode : MonoBehaviour {

	public GameObject delete;

	public Image connectBackground;
	public Image[] connectIcons;
	public Image loop;
	public Image eraserBackground;
	public Image[] eraserIcons;
	public Image startImage;
	public Sprite startSprite;
	public Sprite startDisabledSprite;
	public Sprite stopSprite;
	public Graphic background;
	public Color connectBackgroundOn;
	private Color connectBackgroundOff;
	public Color connectIconOn;
	private Color connectIconOff;
	public Sprite loopOn;
	private Sprite loopOff;
	public Color eraserBackgroundOn;
	private Color eraserBackgroundOff;
	public Color eraserIconOn;
	private Color eraserIconOff;

	private static readonly Color DefaultColor = new Color(209f/255f, 233f/255f, 252f/255f);
	private static readonly Color ConnectColor = new Color(141f/255f, 231f/255f, 152f/255f);
	private static readonly Color EraserColor = new Color(1f, 147f/255f, 167f/255f);
	private static readonly Color LoopColor = new Color (247f/255f, 231f/255f, 190f/255f);

	public InputField projectName;

	public static bool projectChanged = false;

	public State statePrefab;
	public State loopPrefab;
	public Transition transitionPrefab;

	public Action motorPrefab;
	public Action servoPrefab;
	public Action turnPrefab;
	public Action drivePrefab;
	public Action linetrackerPrefab;
	public Action lightPrefab;
	public Action blinkPrefab;
	public Action screenPrefab;
	public Action screenTextPrefab;
	public Action soundPrefab;
	public Action userSoundPrefab;
	public Action standByPrefab;
	public Action notificationPrefab;
	public Action photoPrefab;
	public Action signalPrefab;

	public Trigger clickedTriggerPrefab;
	public Trigger clockTriggerPrefab;
	public Trigger holdTriggerPrefab;
	public Trigger irSignalTriggerPrefab;
	public Trigger lightTriggerPrefab;
	public Trigger motionTriggerPrefab;
	public Trigger obstacleTriggerPrefab;
	public Trigger pickUpTriggerPrefab;
	public Trigger putDownTriggerPrefab;
	public Trigger releaseTriggerPrefab;
	public Trigger soundTriggerPrefab;
	public Trigger temperatureTriggerPrefab;
	public Trigger timerTriggerPrefab;
	public Trigger limiterTriggerPrefab;
	public Trigger movementTriggerPrefab;
	public Trigger linetrackerTriggerPrefab;
	public Trigger accelerometerTriggerPrefab;

	public GameObject restoreButton;

	private HintController hintController;

	private Dock dock;

	private Dictionary<int, State> states = new Dictionary<int, State>();
	private bool transitionMode;
	private bool loopMode;
	private bool eraseMode;

	private bool firstProjectLoad = true;

	public Camera preview;
	public GameObject[] hideOnPreview;

	public GameObject saveWindow;

	private StateMachine.StateMachine stateMachine = new StateMachine.StateMachine();
	private bool run = false;
	private bool runHere = false;

	private bool showHintOnce = false;

	private Trigger CreateTrigger(TriggerXml xml){
		Trigger trigger = null;
		switch(xml.type){
			case "clicked" : trigger = Instantiate (clickedTriggerPrefab); break;
			case "clock" : trigger = Instantiate (clockTriggerPrefab); break;
			case "hold" : trigger = Instantiate (holdTriggerPrefab); break;
			case "irsignal" : trigger = Instantiate (irSignalTriggerPrefab); break;
			case "light" : trigger = Instantiate (lightTriggerPrefab); break;
			case "motion" : trigger = Instantiate (motionTriggerPrefab); break;
			case "obstacle" : trigger = Instantiate (obstacleTriggerPrefab); break;
			case "pickup" : trigger = Instantiate (pickUpTriggerPrefab); break;
			case "putdown" : trigger = Instantiate (putDownTriggerPrefab); break;
			case "release" : trigger = Instantiate (releaseTriggerPrefab); break;
			case "sound" : trigger = Instantiate (soundTriggerPrefab); break;
			case "temperature" : trigger = Instantiate (temperatureTriggerPrefab); break;
			case "timer" : trigger = Instantiate (timerTriggerPrefab); break;
			case "limiter" : trigger = Instantiate (limiterTriggerPrefab); break;
			case "movement" : trigger = Instantiate (movementTriggerPrefab); break;
			case "linetracker_trigger" : trigger = Instantiate (linetrackerTriggerPrefab); break;
			case "accelerometer" : trigger = Instantiate (accelerometerTriggerPrefab); break;
		}
		trigger.GetComponent<DataHolder>().ReadTriggerXml(xml);
		trigger.HideShadow();
		return trigger;
	}

	private State CreateLoop(StateXml xml){
		State state = Instantiate (loopPrefab);
		StateContainer container = state.GetComponent<StateContainer>();
		foreach(StateXml sx in xml.states){
			State s = CreateState (sx);
			container.PinState(s);
			s.transform.localPosition = new Vector2 (sx.x, sx.y);
			s.transform.localScale = Vector3.one;
		}
		container.PlaceStates();
		return state;
	}

	private State CreateState(StateXml xml){
		State state = Instantiate (statePrefab);
		ActionContainer container = state.GetComponent<ActionContainer>();
		foreach(ActionXml ax in xml.actions){
			Action a = CreateAction(ax);
			container.PinAction(a);
			a.container = container;
			a.transform.localScale = Vector3.one;
			if (ax.hint != null && firstProjectLoad) {
				HintXml h = ax.hint;
				hintController.AddHint(h.text, h.width, h.height, h.x, h.y, new Vector2(h.offsetx, h.offsety), a.GetComponent<RectTransform>());
			}
		}
		return state;
	}
	private Action CreateAction(ActionXml xml){
		Action action = null;
		switch(xml.type){
		case "motor": action = Instantiate (motorPrefab); break;
		case "servo": action = Instantiate (servoPrefab); break;
		case "turn": action = Instantiate (turnPrefab); break;
		case "drive": action = Instantiate (drivePrefab); break;
		case "light": action = Instantiate (lightPrefab); break;
		case "blink": action = Instantiate (blinkPrefab); break;
		case "screen": action = Instantiate (screenPrefab); break;
		case "screentext": action = Instantiate (screenTextPrefab); break;
		case "sound": action = Instantiate (soundPrefab); break;
		case "usersound": action = Instantiate (userSoundPrefab); break;
		case "standby": action = Instantiate (standByPrefab); break;
		case "notification": action = Instantiate (notificationPrefab); break;
		case "photo": action = Instantiate (photoPrefab); break;
		case "signal": action = Instantiate (signalPrefab); break;
		case "linetracker": action = Instantiate (linetrackerPrefab); break;
		}
		action.GetComponent<DataHolder>().ReadActionXml(xml);
		action.HideShadow();
		return action;
	}

	private Transition CreateTransition(TransitionXml xml) {
		Transition transition = Instantiate(transitionPrefab);
		transition.from = states[xml.from];
		transition.to = states[xml.to];
		transition.or = xml.op == "or";
		foreach(TriggerXml tx in xml.triggers){
			Trigger tr = CreateTrigger(tx);
			tr.SetTransition(transition);
			transition.AddTrigger(tr);
			if (tx.hint != null && firstProjectLoad) {
				HintXml h = tx.hint;
				hintController.AddHint(h.text, h.width, h.height, h.x, h.y, new Vector2(h.offsetx, h.offsety), tr.GetComponent<RectTransform>());
			}
		}
		return transition;
	}

	public void RestoreWorkshop(){
		State[] states = FindObjectsOfType<State>();
		foreach(State s in states)
			Destroy(s.gameObject);
		LoadProject("Code/Workshop" + WorkshopSelector.current + ".xml");
	}
	
	// Use this for initialization
	void Start () {
		projectChanged = false;
		#if UNITY_WEBGL && !UNITY_EDITOR
		Application.ExternalCall("app.js.projectLoaded");		
		#endif

		Application.targetFrameRate = 60;

		hintController = FindObjectOfType<HintController>();

		dock = FindObjectOfType<Dock>();

		connectBackgroundOff = connectBackground.color;
		connectIconOff = connectIcons[0].color;
		loopOff = loop.sprite;
		eraserBackgroundOff = eraserBackground.color;
		eraserIconOff = eraserIcons[0].color;
		if (ProjectCode.current != null) {
			LoadProject(ProjectCode.current);
		}
		if (WorkshopSelector.current >= 0) {
			LoadProject("Code/Workshop" + WorkshopSelector.current + ".xml");
			projectChanged = false;
			restoreButton.SetActive(true);
		}

		RoboInterface.RunProgramEvent += new RoboInterface.RunProgramEventHandler (RunProgramChanged);
		RoboInterface.RoboConfigurationEvent += new RoboInterface.RoboConfigurationEventHandler (ConfigChanged);
		RoboPlugin.ConnectionStateChangedEvent += new RoboPlugin.ConnectionStateChangedEventHandler(ConnectionChanged);

		TransitionCreator.createMode = false;
		EraserTool.eraseMode = false;
		LoopCreator.createMode = false;

		RefreshStartButton ();
	}

	void OnApplicationFocus(bool focus){
		if (focus) {
			RoboInterface.RequestRoboConfiguration ();
		}
	}


	public void LoadProject(string name) {
		StartCoroutine(LoadXML(name));
	}

	private IEnumerator LoadXML(string name) {
		string path = Path.Combine (Application.streamingAssetsPath, name);
		string contents = null;
        if (path.Contains("://"))
        {
			UnityWebRequest www = UnityWebRequest.Get(path);
			yield return www.SendWebRequest ();
			contents = www.downloadHandler.text;
			www.Dispose();
		} else
			contents = File.ReadAllText(path);
		try {
			XmlSerializer serializer = new XmlSerializer (typeof(ProjectCodeXml));
			TextReader reader = new StringReader (contents);
			ProjectCodeXml xml = (ProjectCodeXml)serializer.Deserialize (reader);
			LoadProject(xml);
		} catch (Exception) {

		}
	}

	public void LoadProject(ProjectCodeXml xml) {
		projectChanged = true;
		StateContainer sc = GetComponent<StateContainer> ();
		projectName.text = xml.name;
		Vector3 low = Vector3.zero;
		Vector3 high = Vector3.zero;
		if (xml.states.Count > 0) {
			low.x = high.x = xml.states [0].x;
			low.y = high.y = xml.states [0].y;
		}
		foreach (StateXml sx in xml.states) {
			State s = null;
			if (sx.loop) {
				s = CreateLoop(sx);
			} else {
				s = CreateState (sx);
			}
			sc.PinState(s);
			s.transform.localPosition = new Vector2 (sx.x, sx.y);
			s.transform.localScale = Vector3.one;
			states[sx.id] = s;
			if (sx.id == xml.startId) {
				ProgramPointer pp = FindObjectOfType<ProgramPointer>();
				pp.SetStartStep(s.GetComponentInChildren<ProgramStep>());
			}
			low = Vector3.Min (low, new Vector3(sx.x, sx.y));
			high = Vector3.Max (high, new Vector3(sx.x, sx.y));
		}
		foreach(TransitionXml tx in xml.transitions){
			Transition t = CreateTransition (tx);
			t.transform.SetParent(sc.container, false);
			t.transform.SetAsFirstSibling();
		}
		sc.container.localPosition = - (low + high) / 2f;

		MotorSetup motorSetup = FindObjectOfType<MotorSetupWindow> ().MotorSetup;
		for (int i = 0; i < xml.motorSetup.rotations.Count; i++) {
			motorSetup.SetRotation (i, xml.motorSetup.rotations [i]);
		}
		motorSetup.reverse = xml.motorSetup.reverse;
		FindObjectOfType<MotorSetupWindow> ().Refresh ();
	}

	void OnDestroy(){
		RoboInterface.RunProgramEvent -= new RoboInterface.RunProgramEventHandler (RunProgramChanged);
		RoboInterface.RoboConfigurationEvent -= new RoboInterface.RoboConfigurationEventHandler (ConfigChanged);
		RoboPlugin.ConnectionStateChangedEvent -= new RoboPlugin.ConnectionStateChangedEventHandler(ConnectionChanged);
	}

	void RunProgramChanged(byte run) {
		if (!runHere)
			return;
		if (this.run == (run == 0))
			ToggleRun ();
	}
	void ConfigChanged(byte[] config) {
		if (!Running)
			RefreshStartButton ();
	}
	void ConnectionChanged(int state){
		if (!Running)
			RefreshStartButton ();
	}

	// Update is called once per frame
	void Update () {
		stateMachine.Update ();

		connectBackground.color = (TransitionCreator.createMode ? connectBackgroundOn : connectBackgroundOff);
		foreach(Image ci in connectIcons)
			ci.color = (TransitionCreator.createMode ? connectIconOn : connectIconOff);

		eraserBackground.color = (EraserTool.eraseMode ? eraserBackgroundOn : eraserBackgroundOff);
		foreach(Image ei in eraserIcons)
			ei.color = (EraserTool.eraseMode ? eraserIconOn : eraserIconOff);

		loop.sprite = (LoopCreator.createMode ? loopOn : loopOff);

		// turn off tool switch
		if (transitionMode || loopMode || eraseMode) {
			if (!TransitionCreator.createMode && !LoopCreator.createMode && !EraserTool.eraseMode) {
				TweenColorTo(DefaultColor);
			}
		}

		transitionMode = TransitionCreator.createMode;
		loopMode = LoopCreator.createMode;
		eraseMode = EraserTool.eraseMode;
	}

	public void ShowDelete(bool show) {
	}

	private void TweenColorTo(Color color) {
		TweenFactory.RemoveTweenKey(background, TweenStopBehavior.DoNotModify);

		TweenFactory.Tween(background, background.color, color,
			0.25f,
			TweenScaleFunctions.QuadraticEaseInOut,
			(t) => {
				background.color = t.CurrentValue;
			});
	}

	public void ToggleConnectMode() {
		TransitionCreator.createMode = (transitionMode = !TransitionCreator.createMode);
		LoopCreator.createMode = (loopMode = false);
		EraserTool.eraseMode = (eraseMode = false);
		dock.HightlightCategory (-1);

		TweenColorTo (TransitionCreator.createMode ? ConnectColor : DefaultColor);
	}

	public void ToggleLoopMode() {
		TransitionCreator.createMode = (transitionMode = false);
		LoopCreator.createMode = (loopMode = !LoopCreator.createMode);
		EraserTool.eraseMode = (eraseMode = false);
		dock.HightlightCategory (-1);

		TweenColorTo (LoopCreator.createMode ? LoopColor : DefaultColor);
	}

	public void ToggleEraserTool() {
		TransitionCreator.createMode = (transitionMode = false);
		LoopCreator.createMode = (loopMode = false);
		EraserTool.eraseMode = (eraseMode = !EraserTool.eraseMode);
		dock.HightlightCategory (-1);

		TweenColorTo (EraserTool.eraseMode ? EraserColor : DefaultColor);
	}

	public void TurnOffTools() {
		
		if (TransitionCreator.createMode) {
			ToggleConnectMode ();
		}
		if (LoopCreator.createMode) {
			ToggleLoopMode();
		}
		if (EraserTool.eraseMode) {
			ToggleEraserTool ();
		}
	}

	public void CloseAllGroups() {
		ActionGroup.CloseGroups();
	}

	public void Exit() {
		// ask on workshop
		if (WorkshopSelector.current < 0 || !projectChanged)
			SaveAndExit();
		else
			saveWindow.SetActive(true);
	}

	public void SaveAndExit() {

		if (run)
			ToggleRun();

		bool modified = projectChanged;
		if (!modified)
			modified = FindObjectsOfType<DataHolder>().Length > 0 && WorkshopSelector.current < 0;
		if (modified)	{
			if(TutorialSelector.current < 0 && (ChallengeSelector.current < 0 || ChallengeSelector.solved)){

				string path = null;


				if (ChallengeSelector.solved) {
					path = Challenge.PathForSolution(ChallengeSelector.current);
				} else if (ProjectCode.current != null) {
					path = ProjectCode.current.path;
				}

				ProjectCodeXml xml = ProjectCode.Save(projectName.text, path);
				Debug.Log (xml.path);

				// take preview image
				Canvas canvas = FindObjectOfType<Canvas>().rootCanvas;
				RenderMode renderMode = canvas.renderMode;
				canvas.renderMode = RenderMode.WorldSpace;
				float scale = (canvas.transform.localScale.x + canvas.transform.localScale.y) * 0.5f;
				StateContainer container = GetComponent<StateContainer>();
				State[] states = FindObjectsOfType<State>();
				Vector2 min = Vector2.zero;
				Vector2 max = Vector2.zero;
				if(states.Length > 0)
					min = max = states[0].transform.position;
				foreach(State s in states){
					float r = s.GetRadius() * scale;
					min = Vector2.Min(min, s.transform.position - new Vector3(r,r));
					max = Vector2.Max(max, s.transform.position + new Vector3(r,r));
				}
				preview.transform.position = (max+min) * 0.5f;
				preview.orthographicSize = Mathf.Max(max.x - min.x, max.y - min.y) * 0.5f + 30 * scale;

				// hide some UI
				List<GameObject> toTurnBack = new List<GameObject>();
				foreach(GameObject go in hideOnPreview){
					if(go != null && go.activeSelf){
						toTurnBack.Add(go);
						go.SetActive(false);
					}
				}

				canvas.worldCamera = preview;
				preview.Render();

				RenderTexture.active = preview.targetTexture;
				Texture2D shot = new Texture2D(preview.targetTexture.width, preview.targetTexture.height, TextureFormat.ARGB32, false);
				shot.ReadPixels(new Rect(0, 0, preview.targetTexture.width, preview.targetTexture.height), 0, 0);
				RenderTexture.active = null;


				byte[] bytes = shot.EncodeToPNG();
				if (!ChallengeSelector.solved)
					File.WriteAllBytes(xml.path + ".png", bytes);

				foreach(GameObject go in toTurnBack){
					go.SetActive(true);
				}
				canvas.renderMode = renderMode;
			}
		}

		JustExit ();
	}

	public void JustExit() {
		if (run) {
			ToggleRun();
		}
		MyRobot.ScreenOnStartup = WorkshopSelector.current < 0 ? 2 : 1;
		#if UNITY_WEBGL && !UNITY_EDITOR
		Application.ExternalCall("app.js.workspaceClosed");		
		#endif    
		SceneManager.LoadScene ("my_robot");
	}

	public bool Running {
		get {
			return run;
		}
	}

	public StateMachine.StateMachine StateMachine {
		get {
			return stateMachine;
		}
	}
	
	public void ToggleRun() {
		run = !run;
		Debug.Log (run ? "Running program" : "Stopping program");
		if (run) {
			runHere = true;
			if (WorkshopSelector.current >= 0 && !showHintOnce) {
				HintController hc = FindObjectOfType<HintController>();
				hc.AddHint("Tap to stop and edit the code", 420, 250, 1f, 0.7f, new Vector2(-120f, -55f), GameObject.Find("Start").GetComponent<RectTransform>());
				showHintOnce = true;
			}
			TransitionCreator.createMode = false;
			EraserTool.eraseMode = false;
			LoopCreator.createMode = false;
			BuildAndRun ();
			StateContainer container = GetComponent<StateContainer> ();
			container.container.GetComponent<CanvasGroup>().blocksRaycasts = false;

			startImage.sprite = stopSprite;
            
			if (ChallengeSelector.current >= 0)
				FindObjectOfType<ChallengeSelector>().CheckSolution();
		} else {
			runHere = false;
			stateMachine.Stop();
			stateMachine.Clear();
			RoboInterface.SetRunCommand (0);
			ProgramPointer pp = FindObjectOfType<ProgramPointer> ();
			if (pp != null) {
				pp.Reset ();
			}
			StateContainer container = GetComponent<StateContainer> ();
			container.container.GetComponent<CanvasGroup>().blocksRaycasts = true;

			RefreshStartButton ();
			Trigger[] triggers = FindObjectsOfType<Trigger>();
			foreach(Trigger t in triggers) {
				t.Highlight(false);
			}
		}
	}

	public void RefreshStartButton() {
		ModuleRequirement[] requirements = FindObjectsOfType<ModuleRequirement> ();
		bool enable = (RoboPlugin.ConnectionState == RoboPlugin.StateConnected);
		if (enable) {
			foreach (ModuleRequirement mr in requirements) {
				if (!mr.Meet) {
					enable = false;
					break;
				}
			}
		}
		startImage.GetComponent<Button> ().interactable = enable;

		if (enable) {
			startImage.sprite = startSprite;
		} else {
			startImage.sprite = startDisabledSprite;
		}
	}

	private static Dictionary<string, int> mq, mr;

	private IEnumerator StateSwitcher(){
		StatePlugin[] plugins = FindObjectsOfType<StatePlugin>();
		int current = 0;
		while (run) {
			RoboInterface.InvokeCurrentState (
				plugins[current++ % plugins.Length].Service.Id
			);
			yield return new WaitForSeconds(1f);
		}
	}

	public void BuildAndRun() {
		stateMachine.Clear();
		StatePlugin[] plugins = FindObjectsOfType<StatePlugin>();
		foreach(StatePlugin sp in plugins)
			sp.RefreshService();
		SendStates();
	}

	private void SendStates() {
		ProgramPointer pointer = FindObjectOfType<ProgramPointer>();
		StatePlugin pointerPlugin = pointer.GetComponentInParent<StatePlugin>();
		stateMachine.SwitchState(pointerPlugin.Service.Id);
		stateMachine.Run();
	}
}
