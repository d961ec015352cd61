/*
 * Drives a category dock: selecting a category slides the dock in, fades its groups and moves a
 * highlight over the chosen icon. The highlight's color is swapped with the icon's own color. The
 * content container is scrolled so the chosen group lines up. selectedCategory holds the current
 * choice, with -1 meaning none, and ShowDock, ShowGroup and the tweens all act on it. Choosing a
 * category also turns off the create and erase modes of other tools.
 */
using UnityEngine;
using DigitalRuby.Tween;
using UnityEngine.UI;

public class Dock: MonoBehaviour {

	public RectTransform dock;

	public RectTransform container;

	public Graphic hightlight;

	
	public Graphic[] categories;
	public CanvasGroup[] groups;

	Color[] colors;

	Vector2 dockHiddenPosition;

	bool dockVisible;

	int selectedCategory = -1;

	void Start () {

		// The editor layout position is treated as the hidden one; visible is anchoredPosition
		// zero.
		dockHiddenPosition = dock.anchoredPosition;

		// Caches each category icon's original color, because the icons are recolored to white
		// while selected.
		colors = new Color[ categories.Length ];
		for( int i = 0; i < categories.Length; ++i ) {
			colors[ i ] = categories[ i ].color;
		}
	}

	public void ShowDock (bool visible)
	{
		// Skips repeated calls so a running slide is not restarted with the same target.
		if( visible == dockVisible )
			return;
		dockVisible = visible;

		foreach( CanvasGroup group in groups ) {
			group.interactable = visible;
		}

		TweenFactory.Tween (dock, dock.anchoredPosition, visible ? Vector2.zero : dockHiddenPosition, .2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
			dock.anchoredPosition = t.CurrentValue;
			foreach( CanvasGroup group in groups ) {
				// Groups fade in while showing and fade out while hiding, in step with the slide.
				group.alpha = visible ? t.CurrentProgress : 1 - t.CurrentProgress;
			}
		});
	}

	public void ToggleDock()
	{
		ShowDock( !dockVisible );
	}

	public int SelectedCategory
	{
		get { return selectedCategory; }
	}
	
	/// <summary>
	/// Pass -1 to clear the selection. Otherwise the value must index both categories and groups.
	/// </summary>
	public void HightlightCategory( int category )
	{
		Color start = hightlight.color;
		
		int oldCategory = selectedCategory;
		selectedCategory = category;
		
		// Coming from no selection, the highlight jumps to the icon instead of sliding there from
		// a stale position.
		if( oldCategory == -1 && category != -1 ) {
			hightlight.rectTransform.anchoredPosition = categories[ category ].rectTransform.anchoredPosition;
		}
		
		TweenFactory.Tween( hightlight, hightlight.rectTransform.anchoredPosition, category == -1 ? hightlight.rectTransform.anchoredPosition : categories[category].rectTransform.anchoredPosition, .2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
			hightlight.rectTransform.anchoredPosition = t.CurrentValue;
			// The highlight fades to the category's color while that icon fades to white. The
			// previous icon fades back to its own color.
			hightlight.color = Color.Lerp( start, category == -1 ? Color.white : colors[ category ], t.CurrentProgress);
			if( oldCategory != -1 ) {
				categories[ oldCategory ].color = Color.Lerp( Color.white, colors[ oldCategory ], t.CurrentProgress );
			}
			if( category != -1 ) {
				categories[ category ].color = Color.Lerp( colors[ category ], Color.white, t.CurrentProgress );
			}
		});

		ShowDock (category != -1);
		ShowGroup (category, oldCategory);

		// Resets static modes on other tools so they do not stay active while a category is open.
		if (category != -1) {
			TransitionCreator.createMode = false;
			LoopCreator.createMode  =false;
			EraserTool.eraseMode = false;
		}
	}

	/// <summary>
	/// Only the shown group blocks raycasts. The container is offset by the group's negated local
	/// position to bring that group into place.
	/// </summary>
	public void ShowGroup( int group, int old )
	{
		if (old != -1) {
			groups[old].blocksRaycasts = false;
		}

		if (group == -1)
			return;
		groups[group].blocksRaycasts = true;

		if( old == -1 ) {
			// With no previous group there is nothing to slide from, so the container jumps and
			// any running container tween is stopped without changing the position.
			container.localPosition = -groups[ group ].transform.localPosition;
			container.RemoveTweenKey (TweenStopBehavior.DoNotModify);
		} else {
			TweenFactory.Tween (container, container.localPosition, -groups[ group ].transform.localPosition, .2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
				container.localPosition = t.CurrentValue;
			});
		}
	}

	public void ToggleCategory( int category )
	{
		// Choosing the already selected category deselects it.
		HightlightCategory( selectedCategory == category ? -1 : category );
	}
}
