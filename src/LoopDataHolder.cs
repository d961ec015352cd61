/*
 * Holds a loop count and shows it on a text, with zero or less shown as ∞.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopDataHolder : DataHolder
{
	public Text counter;

	private int _count = 1;
	public int count
	{
		get { return _count; }
		set {
			_count = value;
			counter.text = (count > 0) ? count.ToString() : "∞";
		}
	}
}
