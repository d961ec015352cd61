using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The first scene (build index 0): the splash, and over it on the first launch the onboarding, which
	/// FirstLaunch removes on later launches. The onboarding's last page loads build index 1 (my_robot); the
	/// splash's animation ends with SplashScreen.Load (my_robot).
	/// </summary>
	public static class StartScenes
	{
		public const string Splash = "splash";

		public static void BuildSplash()
		{
			GameObject canvas = Ui.Canvas("SplashCanvas");
			GameObject splash = Ui.Image(canvas, "Splash").gameObject;
			var clip = splash.AddComponent<SplashAnimation>();
			clip.onEnd.AddPersistentListener(splash.AddComponent<SplashScreen>().Load);

			GameObject onboarding = BuildOnboarding();
			var first = new GameObject("FirstLaunch").AddComponent<FirstLaunch>();
			first.killIfNotFirstTime = new[] { onboarding };
		}

		/// <summary>The onboarding on its own canvas: three pages of texts and dots, and the next button.</summary>
		static GameObject BuildOnboarding()
		{
			GameObject canvas = Ui.Canvas("OnboardingCanvas");
			Onboarding o = canvas.AddComponent<Onboarding>();
			o.canvasAnimator = canvas.AddComponent<Animator>();
			GameObject panel = Ui.Object(canvas, "OnboardingPanel");
			o.panelAnimator = panel.AddComponent<Animator>();
			o.title = Ui.Text(panel, "OnboardingTitle");
			o.subtitle = Ui.Text(panel, "OnboardingSubtitle");
			o.nextButton = Ui.Button(canvas, "OnboardingNext", o.NextState).GetComponent<Image>();
			o.letsGo = Ui.Sprite("lets-go");
			o.dots = Ui.Objects(canvas, "OnboardingDot", 3);
			o.components = new Graphic[] { o.title, o.subtitle, o.nextButton };
			return canvas;
		}
	}

	/// <summary>
	/// Stands for the splash's animation clip (not in the sources), whose end event calls onEnd. On the first
	/// launch the onboarding covers the splash, which then stays on its last frame.
	/// </summary>
	public class SplashAnimation : MonoBehaviour
	{
		public float length = 2;
		public UnityEvent onEnd = new UnityEvent();

		void Update()
		{
			if (Time.timeSinceLevelLoad < length || FindObjectOfType<Onboarding>() != null) return;
			enabled = false;
			onEnd.Invoke();
		}
	}
}
