using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The robot's sounds and IR codes, as the scenes would hold them. Workspace: the sound and
	/// user-sound blocks (their settings popups: SoundSettings, and UserSoundSettings with the
	/// RecordButtons of the slots), and in the dock's Sounds group the sound list (SoundsContainer,
	/// an ObjectCreator per sound), the user-sound item and the IR list (IrsContainer, an
	/// ObjectCreator per code and the record button). Live: the PlaySound buttons for sounds and IR
	/// codes.
	/// </summary>
	public static class SoundsParts
	{
		public const int SoundCount = 16, IrCount = 8, SlotCount = 5;
		public const int LiveSounds = 4, LiveIrs = 2;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			WorkspaceScene.Parts.Add(Workspace);
			LiveScene.Parts.Add(Live);
		}

		static void Workspace(WorkspaceScene s)
		{
			WorkspaceCode w = s.workspace;
			Action sound = s.ActionPrefab("sound", typeof(SoundDataHolder), typeof(SoundAction));
			var style = sound.gameObject.AddComponent<ObjectStyle>();
			style.name = "Sound";
			style.label = Ui.Text(sound.gameObject, "Label");
			style.number = Ui.Text(sound.gameObject, "StyleNumber");
			style.icon = Ui.Image(sound.gameObject, "Icon");
			style.defaultIcon = Ui.Sprite("sound");
			style.icons = new Sprite[0];
			s.Settings(sound, SoundSettingsPrefab());
			s.actionPrefabs["sound"] = w.soundPrefab = sound;

			Action userSound = s.ActionPrefab("usersound", typeof(UserSoundDataHolder), typeof(UserSoundAction));
			s.Settings(userSound, UserSoundSettingsPrefab());
			s.actionPrefabs["usersound"] = w.userSoundPrefab = userSound;

			GameObject group = s.groups[0].gameObject;
			GameObject list = Ui.Object(group, "SoundList");
			list.AddComponent<SoundsContainer>();
			for (int i = 0; i < SoundCount; i++)
				Creator(list, "Sound" + (i + 1), sound.gameObject, i);
			s.creators["UserSound"] = Creator(group, "UserSound", userSound.gameObject, 0);

			GameObject irList = Ui.Object(group, "IrList");
			var irs = irList.AddComponent<IrsContainer>();
			for (int i = 0; i < IrCount; i++)
				Creator(irList, "Ir" + (i + 1), s.actionPrefabs["signal"].gameObject, i);
			irs.record = Ui.Button(group, "RecordIr", irs.RecordIr);
		}

		/// <summary>A list item: dragging it makes a block of that prefab with this element's number.</summary>
		static ObjectCreator Creator(GameObject parent, string name, GameObject prefab, int index)
		{
			GameObject go = Ui.Object(parent, name);
			go.AddComponent<Image>();
			var creator = go.AddComponent<ObjectCreator>();
			creator.prefab = prefab;
			creator.elementIndex = index;
			return creator;
		}

		static SoundSettings SoundSettingsPrefab()
		{
			GameObject prefab = Engine.Prefab("SoundSettings");
			prefab.AddComponent<RectTransform>();
			var settings = prefab.AddComponent<SoundSettings>();
			Ui.Button(prefab, "PreviewSound", settings.PreviewSound);
			return settings;
		}

		/// <summary>
		/// The user-sound panel: a face that records, the transfer's dots, the waves, and a row of
		/// slots Slot0.. (tap: select, record, stop, play) each with its DeleteSlot button.
		/// </summary>
		static UserSoundSettings UserSoundSettingsPrefab()
		{
			GameObject prefab = Engine.Prefab("UserSoundSettings");
			prefab.AddComponent<RectTransform>();
			var settings = prefab.AddComponent<UserSoundSettings>();
			GameObject face = Ui.Object(prefab, "Face");
			settings.eyes = new[] { Ui.Image(face, "EyeLeft").transform, Ui.Image(face, "EyeRight").transform };
			settings.smile = Ui.Image(face, "Smile").transform;
			settings.mouth = Ui.Image(face, "Mouth").transform;
			settings.mouth.gameObject.SetActive(false);
			settings.dots = Enumerable.Range(0, 3).Select(i => (Graphic)Ui.Image(face, "Dot" + i)).ToArray();
			foreach (Graphic dot in settings.dots) dot.gameObject.SetActive(false);
			settings.waves = new[] { Ui.Inactive(face, "RecordWaves").transform, Ui.Inactive(face, "PlayWaves").transform };

			GameObject slots = Ui.Object(prefab, "Slots");
			for (int i = 0; i < SlotCount; i++)
			{
				GameObject go = Ui.Object(slots, "Slot" + i);
				go.AddComponent<Image>();
				var b = go.AddComponent<RecordButton>();
				b.number = i;
				go.AddComponent<Button>().onClick.AddPersistentListener(b.Press);
				b.background = Ui.Image(go, "SlotBackground");
				b.full = Ui.Sprite("slot-full");
				b.fullColor = Color.white;
				b.text = Ui.Text(go, "SlotLabel", "+");
				b.text.color = new Color(0.5f, 0.5f, 0.5f);
				b.start = Ui.Image(go, "RecordIcon").gameObject;
				b.stop = Ui.Image(go, "StopIcon").gameObject;
				b.play = Ui.Image(go, "PlayIcon").gameObject;
				b.circle = Ui.Image(go, "Circle").gameObject;
				b.progress = Ui.Image(go, "Progress");
				b.spinner = Ui.Image(go, "Spinner").gameObject;
				b.block = Ui.Object(go, "Block");
				b.delete = Ui.Button(go, "DeleteSlot" + i, b.Delete).gameObject;
			}
			return settings;
		}

		static void Live(LiveScene s)
		{
			RoboComponent sound = PlayButton(s, "SoundButton", ModuleType.Unknown, "sound", false);
			RoboComponent ir = PlayButton(s, "IrButton", ModuleType.Ir, "ir", true);
			ir.requirement = Module.BitmaskForType(ModuleType.Ir);
			for (int i = 0; i < LiveSounds; i++) s.Creator(sound, i);
			for (int i = 0; i < LiveIrs; i++) s.Creator(ir, i);
		}

		/// <summary>A one-cell control that plays the sound (or IR code) of its component index while playing.</summary>
		static RoboComponent PlayButton(LiveScene s, string name, ModuleType type, string controlType, bool ir)
		{
			RoboComponent c = s.Control<ControlData>(name, type, 1, 1, controlType);
			var play = c.gameObject.AddComponent<PlaySound>();
			play.target = c.GetComponent<Image>();
			play.normal = Color.white;
			play.pressed = new Color(0.5f, 0.5f, 0.5f);
			play.number = Ui.Text(c.gameObject, "PlayNumber");
			play.icon = Ui.Image(c.gameObject, "PlayIcon");
			play.icon.gameObject.SetActive(false);
			play.icons = new Sprite[0];
			play.ir = ir;
			play.enabled = false;
			c.controls = new Behaviour[] { play };
			return c;
		}
	}
}
