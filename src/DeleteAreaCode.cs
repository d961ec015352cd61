/*
 * Tweens a 0 to 1 value over 0.2 seconds and turns each step into rotations of the bin's top and
 * bottom.
 */
using UnityEngine;
using DigitalRuby.Tween;

public class DeleteAreaCode: MonoBehaviour {
	
	public RectTransform binTop;
	public RectTransform binBottom;

	float animation;
	
	public void Animate( bool open )
	{
        // The tween starts from the current value, so reversing partway through continues from the
        // current angle.
        TweenFactory.Tween (this, animation, open ? 1 : 0, 0.2f, TweenScaleFunctions.QuadraticEaseOut, t =>
        {
            animation = t.CurrentValue;
            // At 1 the top is rotated -35 degrees and the bottom 15.
            binTop.localRotation = Quaternion.Euler(0, 0, animation * -35);
            binBottom.localRotation = Quaternion.Euler(0, 0, animation * 15);
        });
	}
}
