using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The my_robot scene's list of saved code projects on the Projects page: ProjectCodeController with
	/// its card prefab, the new-project button and the edit button, as the scene would hold them.
	/// </summary>
	public static class ProjectsParts
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(Build);
		}

		static void Build(MyRobotScene s)
		{
			GameObject page = s.screens[2].gameObject;
			ProjectCodeController list = Ui.Add<ProjectCodeController>(page, "CodeProjects");
			list.container = Ui.Add<GridLayoutGroup>(list.gameObject, "CodeCards");
			list.cardLargePrefab = list.cardSmallPrefab = CardPrefab();
			Ui.Button(page, "NewProject", list.NewProject);
			s.myRobot.editButton = Ui.Text(Ui.Button(page, "EditProjects", s.myRobot.ToggleEdit).gameObject, "EditLabel", "Edit");
		}

		/// <summary>A slot in the list, with its card (CardCode) chasing it: open, rename, delete, module icons.</summary>
		static GameObject CardPrefab()
		{
			GameObject slot = Engine.Prefab("CardSlot");
			slot.AddComponent<RectTransform>();
			GameObject go = Ui.Object(slot, "Card");
			go.AddComponent<CanvasGroup>();
			CardCode card = go.AddComponent<CardCode>();
			go.AddComponent<Chaser>().target = slot.GetComponent<RectTransform>();
			card.name = Ui.Input(go, "CardName");
			card.name.onEndEdit.AddPersistentListener(Relay.Add(card.name.gameObject, card.EndRenamingProject).Invoke);
			card.name.interactable = false;
			card.date = Ui.Text(go, "CardDate");
			card.preview = Ui.Add<RawImage>(go, "CardPreview");
			card.modules = Ui.Objects(go, "CardModule", 18);
			foreach (GameObject m in card.modules) m.SetActive(false);
			Ui.Button(go, "OpenProject", card.LoadProject);
			Ui.Button(go, "RenameProject", card.RenameProject);
			card.cross = Ui.Button(go, "DeleteProject", card.DeleteProject).GetComponent<RectTransform>();
			card.cross.localScale = Vector3.zero;
			return slot;
		}
	}
}
