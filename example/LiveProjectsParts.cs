using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The my_robot scene's list of saved live projects on the Live page: ProjectLiveController with
	/// its card prefab, the new-project button and the edit button, as the scene would hold them.
	/// </summary>
	public static class LiveProjectsParts
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(Build);
		}

		static void Build(MyRobotScene s)
		{
			GameObject page = s.screens[3].gameObject;
			ProjectLiveController list = Ui.Add<ProjectLiveController>(page, "LiveProjects");
			list.container = Ui.Add<GridLayoutGroup>(list.gameObject, "LiveCards");
			list.cardLargePrefab = list.cardSmallPrefab = CardPrefab();
			Ui.Button(page, "NewLiveProject", list.NewProject);
			s.myRobot.editButtonLive = Ui.Text(Ui.Button(page, "EditLive", s.myRobot.ToggleEdit2).gameObject, "EditLiveLabel", "Edit");
		}

		/// <summary>A slot in the list, with its card (CardLive) chasing it: open, rename, delete.</summary>
		static GameObject CardPrefab()
		{
			GameObject slot = Engine.Prefab("LiveCardSlot");
			slot.AddComponent<RectTransform>();
			GameObject go = Ui.Object(slot, "LiveCard");
			go.AddComponent<CanvasGroup>();
			CardLive card = go.AddComponent<CardLive>();
			go.AddComponent<Chaser>().target = slot.GetComponent<RectTransform>();
			card.name = Ui.Input(go, "LiveCardName");
			card.name.onEndEdit.AddPersistentListener(Relay.Add(card.name.gameObject, card.EndRenamingProject).Invoke);
			card.name.interactable = false;
			card.date = Ui.Text(go, "LiveCardDate");
			card.preview = Ui.Add<RawImage>(go, "LiveCardPreview");
			card.modules = new GameObject[0];
			Ui.Button(go, "OpenLiveProject", card.LoadProject);
			Ui.Button(go, "RenameLiveProject", card.RenameProject);
			card.cross = Ui.Button(go, "DeleteLiveProject", card.DeleteProject).GetComponent<RectTransform>();
			card.cross.localScale = Vector3.zero;
			return slot;
		}
	}
}
