/*
 * Runs a three-page intro screen. Start shows page 0 and fades the listed graphics in one after
 * another, and each NextState call advances the page while updating the title, subtitle and dots.
 * Page 1 starts a coroutine that fires the panel's "swap" trigger every second until page 2 clears
 * the swapping flag. Reaching state 3 loads scene index 1.
 */
using System.Collections;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Onboarding : MonoBehaviour
{
	public Animator panelAnimator;
	public Animator canvasAnimator;
	public Text title;
	public Text subtitle;
	public Image nextButton;
	public Sprite letsGo;
	public GameObject[] dots;
	public Graphic[] components;
	private bool swapping;
	private int state;

	public Onboarding()
	{
	}

	private void Start()
	{
		SetState(0);
		StartAnimation();
	}

	private void StartAnimation()
	{
		// Makes every component fully transparent first, so each chained fade-in starts from zero
		// alpha.
		for (int i = 0; i < components.Length; i++)
		{
			Color color = components[i].color;
			color.a = 0f;
			components[i].color = color;
		}
		ShowAnimation(0);
	}

	/// <summary>
	/// Tweens one component's alpha from 0 to 1 over 0.2 s. The completion callback then recurses
	/// with the next index, and the bounds check ends the chain after the last component.
	/// </summary>
	private void ShowAnimation(int component)
	{
		if (component >= components.Length)
		{
			return;
		}
		TweenFactory.Tween(null, 0f, 1f, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (ITween<float> t) =>
		{
			Color color = components[component].color;
			color.a = t.CurrentValue;
			components[component].color = color;
		}, delegate (ITween<float> t)
		{
			ShowAnimation(component + 1);
		});
	}

	private IEnumerator SwapAnimation()
	{
		swapping = true;
		// Loops while swapping stays true. SetState(2) clears it, so the loop ends after at most
		// one more one-second wait.
		while (swapping)
		{
			panelAnimator.SetTrigger("swap");
			yield return new WaitForSeconds(1f);
		}
		yield return null;
	}

	public void NextState()
	{
		SetState(state + 1);
	}

	private void SetState(int state)
	{
		this.state = state;
		for (int i = 0; i < dots.Length; i++)
		{
			// Only the dot whose index equals the state stays active. A state past the last dot
			// hides them all.
			dots[i].SetActive(state == i);
		}
		switch (state)
		{
			case 0:
				{
					title.text = "CREATE YOUR OWN CONTROL PANEL";
					subtitle.text = "Add the modules you want to control.";
					break;
				}
			case 1:
				{
					title.text = "PLACE THE MODULES IN YOUR WAY";
					subtitle.text = "Build different controls for different robots.\nYou control is as unique as you want it to be.";
					StartCoroutine(SwapAnimation());
					break;
				}
			case 2:
				{
					title.text = "PRESS PLAY AND TAKE OFF";
					subtitle.text = "When you are ready press play\nand impress your friend with some cool tricks.";
					// The last page swaps the next button's sprite and stops the swap loop.
					nextButton.sprite = letsGo;
					swapping = false;
					canvasAnimator.SetTrigger("scale");
					break;
				}
			case 3:
				{
					LetsGo();
					break;
				}
		}
	}

	public void LetsGo()
	{
		SceneManager.LoadScene(1);
	}
}
