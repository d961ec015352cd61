/*
 * Edits a text screen block's text, repeat count, rate and rotation, and previews the text's first
 * character on the robot's screen. Character codes from 32 to 126 each pick an eight-byte entry in
 * Alphabet. RefreshMatrix turns that entry by the stored rotation with RotateMatrix and sends it
 * through RoboInterface.SetMatrix. Text edits, rotation and holder assignment each trigger a new
 * preview, and destroying the panel sends eight zero bytes to the same element.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenTextSettings : SettingsCode
{
	public InputField			text;
	public RoboSlider			repeatSlider;
	public Image				repeatIndicator;
	public Text					repeatValue;
	public RoboSlider			rateSlider;
	public Image				rateIndicator;
	public Text					rateValue;
	public Text					counter;

	/// <summary>
	/// Holds 95 entries of eight bytes, indexed by character code minus 32, so code 32 maps to the
	/// first entry and code 126 to the last; the trailing comments name each entry's character.
	/// </summary>
	private readonly byte[][] Alphabet = 
	{
		new byte[8],
		new byte[] { 0, 24, 24, 24, 24, 24, 0, 24 },							// !
		new byte[] { 0, 54, 54, 36, 72, 0, 0, 0 },								// "
		new byte[] { 0, 54, 54, 127, 54, 127, 54, 54 },							// #
		new byte[] { 0, 8, 30, 40, 28, 10, 60, 8 },								// $
		new byte[] { 0, 96, 102, 12, 24, 48, 102, 6 },							// %
		new byte[] { 0, 60, 102, 44, 56, 101, 102, 63 },						// &
		new byte[] { 0, 24, 24, 16, 32, 0, 0, 0 },								// '
		new byte[] { 0, 6, 12, 24, 24, 24, 12, 6 },								// (
		new byte[] { 0, 96, 48, 24, 24, 24, 48, 96 },							// )
		new byte[] { 0, 84, 56, 16, 56, 84, 0, 0 },								// *
		new byte[] { 0, 24, 24, 126, 126, 24, 24, 0 },							// +
		new byte[] { 0, 0, 0, 0, 48, 48, 48, 96 },								// ,
		new byte[] { 0, 0, 0, 126, 126, 0, 0, 0 },								// -
		new byte[] { 0, 0, 0, 0, 0, 0, 96, 96 },								// .
		new byte[] { 0, 0, 6, 12, 24, 48, 96, 0 },								// /

		new byte[] { 0, 60, 102, 110, 118, 102, 102, 60 },						// 0
		new byte[] { 0, 24, 24, 56, 24, 24, 24, 126 },							// 1
		new byte[] { 0, 60, 102, 6, 12, 48, 96, 126 },							// 2
		new byte[] { 0, 60, 102, 6, 28, 6, 102, 60 },							// 3
		new byte[] { 0, 12, 28, 44, 76, 126, 12, 12 },							// 4
		new byte[] { 0, 126, 96, 124, 6, 6, 102, 60 },							// 5
		new byte[] { 0, 60, 102, 96, 124, 102, 102, 60 },						// 6
		new byte[] { 0, 126, 102, 12, 12, 24, 24, 24 },							// 7
		new byte[] { 0, 60, 102, 102, 60, 102, 102, 60 },						// 8
		new byte[] { 0, 60, 102, 102, 62, 6, 102, 60 },							// 9
		
		new byte[] { 0, 24, 24, 0, 0, 24, 24, 0 },								// :
		new byte[] { 0, 24, 24, 0, 0, 24, 24, 48 },								// ;
		new byte[] { 0, 6, 12, 24, 48, 24, 12, 6 },								// <
		new byte[] { 0, 0, 126, 126, 0, 126, 126, 0 },							// =
		new byte[] { 0, 96, 48, 24, 12, 24, 48, 96 },							// >
		new byte[] { 0, 60, 102, 6, 28, 24, 0, 24 },							// ?
		new byte[] { 0, 56, 68, 92, 88, 66, 60, 0 },							// @

		new byte[] { 0, 60, 102, 102, 126, 102, 102, 102 },						// A
		new byte[] { 0, 124, 102, 102, 124, 102, 102, 124 },					// B
		new byte[] { 0, 60, 102, 96, 96, 96, 102, 60 },							// C
		new byte[] { 0, 124, 102, 102, 102, 102, 102, 124 },					// D
		new byte[] { 0, 126, 96, 96, 124, 96, 96, 126 },						// E
		new byte[] { 0, 126, 96, 96, 124, 96, 96, 96 },							// F
		new byte[] { 0, 60, 102, 96, 96, 110, 102, 60 },						// G
		new byte[] { 0, 102, 102, 102, 126, 102, 102, 102 },					// H
		new byte[] { 0, 60, 24, 24, 24, 24, 24, 60 },							// I
		new byte[] { 0, 30, 12, 12, 12, 108, 108, 56 },							// J
		new byte[] { 0, 102, 108, 120, 112, 120, 108, 102 },					// K
		new byte[] { 0, 96, 96, 96, 96, 96, 96, 126 },							// L
		new byte[] { 0, 99, 119, 127, 107, 99, 99, 99 },						// M
		new byte[] { 0, 99, 115, 123, 111, 103, 99, 99 },						// N
		new byte[] { 0, 60, 102, 102, 102, 102, 102, 60 },						// O
		new byte[] { 0, 124, 102, 102, 102, 124, 96, 96 },						// P
		new byte[] { 0, 60, 102, 102, 102, 110, 60, 6 },						// Q
		new byte[] { 0, 124, 102, 102, 124, 120, 108, 102 },					// R
		new byte[] { 0, 60, 102, 96, 60, 6, 102, 60 },							// S
		new byte[] { 0, 126, 90, 24, 24, 24, 24, 24 },							// T
		new byte[] { 0, 102, 102, 102, 102, 102, 102, 62 },						// U
		new byte[] { 0, 102, 102, 102, 102, 102, 60, 24 },						// V
		new byte[] { 0, 99, 99, 99, 107, 127, 119, 99 },						// W
		new byte[] { 0, 99, 99, 54, 28, 54, 99, 99 },							// X
		new byte[] { 0, 102, 102, 102, 60, 24, 24, 24 },						// Y
		new byte[] { 0, 126, 6, 12, 24, 48, 96, 126 },							// Z

		new byte[] { 0, 30, 24, 24, 24, 24, 24, 30 },							// [
		new byte[] { 0, 0, 96, 48, 24, 12, 6, 0 },								// \
		new byte[] { 0, 120, 24, 24, 24, 24, 24, 120 },							// ]
		new byte[] { 0, 16, 40, 68, 0, 0, 0, 0 },								// ^
		new byte[] { 0, 0, 0, 0, 0, 0, 0, 126 },								// _
		new byte[] { 0, 96, 96, 16, 0, 0, 0, 0 },								// `

		new byte[] { 0, 0, 0, 60, 6, 62, 102, 62 },								// a
		new byte[] { 0, 96, 96, 96, 124, 102, 102, 124 },						// b
		new byte[] { 0, 0, 0, 60, 102, 96, 102, 60 },							// c
		new byte[] { 0, 6, 6, 6, 62, 102, 102, 62 },							// d
		new byte[] { 0, 0, 0, 60, 102, 126, 96, 60 },							// e
		new byte[] { 0, 28, 54, 48, 48, 124, 48, 48 },							// f
		new byte[] { 0, 0, 62, 102, 102, 62, 6, 60 },							// g
		new byte[] { 0, 96, 96, 96, 124, 102, 102, 102 },						// h
		new byte[] { 0, 0, 24, 0, 24, 24, 24, 60 },								// i
		new byte[] { 0, 12, 0, 12, 12, 108, 108, 56 },							// j
		new byte[] { 0, 96, 96, 102, 108, 120, 108, 102 },						// k
		new byte[] { 0, 24, 24, 24, 24, 24, 24, 24 },							// l
		new byte[] { 0, 0, 0, 99, 119, 127, 107, 107 },							// m
		new byte[] { 0, 0, 0, 124, 126, 102, 102, 102 },						// n
		new byte[] { 0, 0, 0, 60, 102, 102, 102, 60 },							// o
		new byte[] { 0, 0, 124, 102, 102, 124, 96, 96 },						// p
		new byte[] { 0, 0, 60, 108, 108, 60, 13, 15 },							// q
		new byte[] { 0, 0, 0, 124, 102, 102, 96, 96 },							// r
		new byte[] { 0, 0, 0, 62, 64, 60, 2, 124 },								// s
		new byte[] { 0, 0, 24, 24, 60, 24, 24, 24 },							// t
		new byte[] { 0, 0, 0, 102, 102, 102, 102, 62 },							// u
		new byte[] { 0, 0, 0, 102, 102, 102, 60, 24 },							// v
		new byte[] { 0, 0, 0, 99, 107, 107, 107, 62 },							// w
		new byte[] { 0, 0, 0, 102, 60, 24, 60, 102 },							// x
		new byte[] { 0, 0, 0, 102, 102, 62, 6, 60 },							// y
		new byte[] { 0, 0, 0, 60, 12, 24, 48, 60 },								// z

		new byte[] { 0, 30, 24, 48, 96, 48, 24, 30 },							// {
		new byte[] { 0, 24, 24, 24, 24, 24, 24, 24 },							// |
		new byte[] { 0, 120, 24, 12, 6, 12, 24, 120 },							// }
		new byte[] { 0, 0, 0, 58, 108, 0, 0, 0 }								// ~
	};

	#region public methods

	private void Start()
	{
	}

	void OnDestroy()
	{
		// Sends eight zero bytes to this block's screen element when the panel is destroyed.
		RoboInterface.SetMatrix(new byte[8], holder.action.elementNumber);
	}

	/// <summary>
	/// Rotation wraps from 3 back to 0, and the preview is resent at once.
	/// </summary>
	public void Rotate()
	{
		((ScreenTextDataHolder)holder).rotation++;
		((ScreenTextDataHolder)holder).rotation %= 4;
		RefreshMatrix();
	}

	private void RefreshMatrix()
	{
		// Starts from eight zero bytes, which is what gets sent for empty text or for a first
		// character outside 32 to 126.
		byte[] matrix = new byte[8];
		if (text.text.Length > 0)
		{
			// Only the first character is previewed. For example, 'A' is code 65 and selects
			// Alphabet[33], while 'é' (233) is out of range and keeps the zero array.
			int charCode = text.text[0];
			if (charCode >= 32 && charCode <= 126)
			{
				// This shares the Alphabet entry rather than copying it; RotateMatrix builds new
				// arrays for any rotation above 0 but returns this same array for rotation 0.
				matrix = Alphabet[charCode-32];
			}
		}
		RoboInterface.SetMatrix(RotateMatrix (matrix, ((ScreenTextDataHolder)holder).rotation), holder.action.elementNumber);
	}

	/// <summary>
	/// Each pass is a quarter turn: bit x of newMatrix[y] is set from bit y of oldMatrix[7 - x].
	/// For example, with only bit 0 of oldMatrix[0] set, one pass sets bit 7 of newMatrix[0], value
	/// 128. Four passes bring the pattern back, a rotation of 0 or below returns the input
	/// untouched, and the input needs at least eight bytes.
	/// </summary>
	public static byte[] RotateMatrix (byte[] matrix, int rotation)
	{
		byte[] oldMatrix = matrix;
		for (int r=0; r<rotation; r++)
		{
			byte[] newMatrix = new byte[8];
			for (int y=0; y<8; y++)
			{
				for (int x=0; x<8; x++)
				{
					// Shift binds tighter than &, so this tests oldMatrix[7 - x] & (1 << y); a set
					// bit becomes 1 << x in the new byte.
					newMatrix[y] |= (byte)((oldMatrix[7-x] & 1 << y) == 0 ? 0 : 1 << x);
				}
			}
			oldMatrix = newMatrix;
		}
		return oldMatrix;
	}

	public void UpdateRepeatIndicators(RoboSlider slider)
	{
		repeatIndicator.fillAmount = slider.normalizedValue;
		int repeat = Mathf.RoundToInt(slider.value);
		// 1 to 10 display as digits and 11 or more as ∞; the holder stores the rounded number in
		// every case.
		repeatValue.text = repeat < 11 ? "" + repeat : "∞";
		((ScreenTextDataHolder)holder).repeat = repeat;
	}
	
	public void UpdateRateIndicators(RoboSlider slider)
	{
		rateIndicator.fillAmount = slider.normalizedValue;
		int rate = Mathf.RoundToInt(slider.value);
		rateValue.text = "" + rate;
		((ScreenTextDataHolder)holder).rate = rate;
	}

	public void TextChanged(string text)
	{
		((ScreenTextDataHolder)holder).text = text;
		// The parameter shadows the input field, hence this.text for the field. The counter shows
		// the new length against the field's characterLimit, e.g. 4/20.
		counter.text = text.Length + "/" + this.text.characterLimit;
		// RefreshMatrix reads the input field, not this parameter, to pick the previewed
		// character.
		RefreshMatrix();
	}

	#endregion

	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			repeatSlider.value = ((ScreenTextDataHolder)holder).repeat;
			rateSlider.value = ((ScreenTextDataHolder)holder).rate;
			text.text = ((ScreenTextDataHolder)holder).text;
			// Runs after base.holder is assigned, because RefreshMatrix reads the holder's
			// rotation and action.
			RefreshMatrix();
		}
	}
	
	#endregion
}
