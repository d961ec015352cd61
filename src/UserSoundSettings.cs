/*
 * Settings panel for recording a user sound with an animated face. On start it selects the record
 * button at elementIndex and loops eye blinks and a cycling dot highlight. StartRecord swaps the
 * smile for a mouth and runs a coroutine that scales the mouth by microphone loudness. StopRecord
 * stops the routine StartRecord stored. Transfer shows or hides the dots, and PreviewSound shows
 * the second wave for 2.5 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UserSoundSettings : SettingsCode
{
	public Transform[] eyes;
	public Transform smile, mouth;
	public Graphic[] dots;
	public Transform[] waves;
	
	private IEnumerator recordRoutine;

	private void Start()
	{
		RecordButton[] recordButtons = GetComponentsInChildren<RecordButton>();
		// An index outside the buttons, such as -1, selects nothing.
		if (elementIndex >= 0 && elementIndex < recordButtons.Length)
			recordButtons[elementIndex].Selected = true;
		
		StartCoroutine(EyesBlink());
		StartCoroutine(DotsAnimation());
	}

	private IEnumerator EyesBlink()
	{
		while (true)
		{
			// After a random 0.1 to 4 s pause, the eyes squash to a tenth of their height for 0.1
			// s.
			yield return new WaitForSeconds(Random.Range(0.1f, 4f));
			foreach (Transform t in eyes)
				t.localScale = new Vector3(1f, 0.1f, 1f);
			yield return new WaitForSeconds(0.1f);
			foreach (Transform t in eyes)
				t.localScale = Vector3.one;
		}
	}

	private IEnumerator DotsAnimation()
	{
		while (true)
		{
			// Each dot is lit for 0.5 s in turn: with 3 dots the cycle is 1.5 s, and at 0.7 s dot
			// 1 is opaque while the others sit at 0.25 alpha.
			float time = Mathf.Repeat(Time.time, 0.5f * dots.Length);
			for (int i = 0; i < dots.Length; i++)
				dots[i].color = new Color(1f, 1f, 1f, time >= i * 0.5f && time < (i + 1) * 0.5f ? 1f : 0.25f);
			yield return null;
		}
	}

	public void StartRecord(AudioClip clip)
	{
		smile.gameObject.SetActive(false);
		mouth.gameObject.SetActive(true);
		waves[0].gameObject.SetActive(true);
		recordRoutine = RecordCoroutine(clip);
		StartCoroutine(recordRoutine);
	}
	
	private IEnumerator RecordCoroutine(AudioClip clip)
	{
		while (true)
		{
			int position = Microphone.GetPosition(null);
			Debug.Log("position=" + position);
			float[] sample = new float[512];
			// Reads the 512 samples just behind the microphone write position, starting from 0
			// early in the recording.
			int offset = position - sample.Length;
			if (offset < 0)
				offset = 0;
			clip.GetData(sample, offset);
			float average = 0f;
			foreach (float v in sample)
				average += Mathf.Abs(v);
			average /= sample.Length;
			Debug.Log("average=" + average);
			// Mean absolute level is mapped to scale 2 × level + 0.2, so silence gives 0.2 and
			// level 0.4 gives 1.0.
			average *= 2f;
			average += 0.2f;
			mouth.localScale = new Vector3(average, average, 1f);
			yield return null;
		}
	}
	
	public void StopRecord()
	{
		smile.gameObject.SetActive(true);
		mouth.gameObject.SetActive(false);
		waves[0].gameObject.SetActive(false);
		StopCoroutine(recordRoutine);
		recordRoutine = null;
	}
	
	public void StartTransfer()
	{
		foreach (Graphic g in dots)
			g.gameObject.SetActive(true);
	}
	
	public void StopTransfer()
	{
		foreach (Graphic g in dots)
			g.gameObject.SetActive(false);
	}
	
	public void PreviewSound()
	{
		StartCoroutine(PreviewCoroutine());
	}
	
	private IEnumerator PreviewCoroutine()
	{
		waves[1].gameObject.SetActive(true);
		// The wave stays for a fixed 2.5 s whatever the sound's length.
		yield return new WaitForSeconds(2.5f);
		waves[1].gameObject.SetActive(false);
	}
}
