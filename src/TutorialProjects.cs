/*
 * Plays the badge reveal after a tutorial is finished, for the card index held in a static field.
 * With no index set, the helper destroys itself. Otherwise it hides that badge, optionally pages
 * to the tutorial list first, then fades and shrinks the badge into place and clears the index.
 */
using DigitalRuby.Tween;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TutorialProjects : ScenarioHelper
{
    /// <summary>
    /// Card index whose badge should animate; -1 means none.
    /// </summary>
    public static int animateBadge = -1;

    public Pages pages;
    Image[] badges;

    protected override void Start()
    {
        // With no badge to animate, the helper removes itself before any scenario setup.
        if (animateBadge < 0)
        {
            Destroy(gameObject);
            return;
        }

        // Badges are ordered by card index, so animateBadge indexes this array directly. It is
        // filled, and the target badge made transparent, before base.Start runs.
        badges = FindObjectsOfType<TutorialCard>().OrderBy(x => x.index).Select(x => x.badgeComplete.GetComponent<Image>()).ToArray();
        badges[animateBadge].color = Color.clear;

        base.Start();
    }

    protected override bool SetupScenario()
    {
        // Captured in a local because animateBadge is reset to -1 below, before the queued steps
        // run.
        var badge = badges[animateBadge];

        // For the first tutorial the page is set to 0, and after a one-second delay switched to 1,
        // with a further second before the badge animation.
        if (animateBadge == 0)
        {
            pages.SelectPage(0, false);
            scenario.AddDelayStep(1);
            scenario.AddStep(() =>
            {
                pages.SelectPage(1, true);
            });
            scenario.AddDelayStep(1);
        }

        scenario.AddStep(() =>
        {
            // Over 0.5 seconds with quadratic ease, the alpha runs 0 → 1 and the scale 3 → 1.
            // Halfway through, the scale is 2.
            TweenFactory.Tween(badge, 0, 1, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
            {
                badge.color = new Color(1, 1, 1, t.CurrentValue);
                var scale = Mathf.Lerp(3, 1, t.CurrentProgress);
                badge.transform.localScale = new Vector3(scale, scale, 1);
            });
        });

        // Reset so a later visit doesn't replay the animation unless the index is set again.
        animateBadge = -1;

        return base.SetupScenario();
    }
}
