/*
 * Drives one numbered sound slot through the Empty, Recording, Transferring and Full states. The
 * first press selects the slot and deselects its siblings. Later presses record up to five
 * seconds, then mix the sound to mono, trim its quiet ends, compress it and send it as number.ogg.
 * The slot becomes Full when that file's transfer-finished event arrives, and after that a press
 * plays the sound.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine.UI;
//======================================================================
// RecordButton
//======================================================================
public class RecordButton : MonoBehaviour {
  #region Constants
  enum State {
    Empty, Recording, Transferring, Full
  }
  #endregion

  #region Variables
  public Image background;
  public Sprite full;
  Sprite empty;
  public Text text;
  public int number;
  public Color fullColor;
  Color emptyColor;
  public GameObject start;
  public GameObject stop;
  public GameObject delete;
  public GameObject play;
  public GameObject circle;
  public Image progress;
  public GameObject spinner;
  public GameObject block;
  bool selected;
  State state;
  UserSoundAction action;
  UserSoundSettings settings;
  public AudioClip clip;
  #endregion

  #region Properties
  public bool Selected {
    get {
      return selected;
    }
    // The flag is always stored, but the action and the look update only once Start has found the
    // action.
    set {
      selected = value;
      if(action) {
        if(value) {
          action.elementNumber = number;
        }
        RefreshAppearence();
      }
    }
  }
  #endregion

  #region MonoBehaviour
  void Start() {
    settings = GetComponentInParent<UserSoundSettings>();
    action = settings.holder.GetComponent<UserSoundAction>();
    // Bit number of the userSounds mask marks a filled slot. For example, slot 2 is full when bit
    // value 4 is set.
    state = (RoboInterface.userSounds & (1 << number)) != 0 ? State.Full : State.Empty;
    empty = background.sprite;
    emptyColor = text.color;
    RefreshAppearence();
    // Unsubscribed in OnDestroy, so a destroyed button receives no more events.
    FileTransfer.TransferFinishedEvent += TransferFinishedEvent;
  }
  void Update() {
    // Fills the progress ring over five seconds, matching the recording length. Image clamps
    // fillAmount at 1.
    progress.fillAmount += Time.deltaTime / 5;
  }
  void OnDestroy() {
    FileTransfer.TransferFinishedEvent -= TransferFinishedEvent;
  }
  #endregion

  #region API
  void TransferFinishedEvent(string name) {
    // Only this slot's file counts. The extra Press advances the slot to Full while it is still
    // selected.
    if(name == number + ".ogg") {
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
      Press();
    }
  }

  public void Press() {
    if(!selected) {
      // Keeps at most one slot among the siblings selected.
      foreach(Transform sibling in transform.parent) {
        RecordButton recordButton = sibling.gameObject.GetComponent<RecordButton>();
        if(!recordButton || recordButton == this) continue;
        recordButton.Selected = false;
      }
      Selected = true;
    }
    else {
      switch(state) {
        case State.Empty:
        state = State.Recording;
        StartCoroutine(StartRecord());
        break;

        case State.Recording:
        state = State.Transferring;
        // A null device name refers to the default microphone.
        if(Microphone.IsRecording(null)) {
          Microphone.End(null);
        }
        settings.StopRecord();
        settings.StartTransfer();
        StartTransfer();
        break;

        case State.Transferring:
        state = State.Full;
        // The slot now holds a sound, as the robot's userSounds mask will report it.
        RoboInterface.userSounds |= (byte)(1 << number);
        settings.StopTransfer();
        break;

        case State.Full:
        RoboInterface.PlayUserSound(number);
        settings.PreviewSound();
        break;
      }
      RefreshAppearence();
    }
  }

  /// <summary>
  /// After five seconds, presses again to stop the recording unless the state has already left
  /// Recording.
  /// </summary>
  IEnumerator StartRecord() {
    // Turn on microphone
    yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);

    if(Application.HasUserAuthorization(UserAuthorization.Microphone)) {
      progress.fillAmount = 0;
      // Records a non-looping clip of five seconds at 8000 Hz, which is 40000 samples per channel.
      clip = Microphone.Start(null, false, 5, 8000);
      settings.StartRecord(clip);
      yield return new WaitForSeconds(5);
      if(state == State.Recording && Microphone.IsRecording(null)) {
        Microphone.End(null);
        Press();
      }
    }
    else {
      // If permission is denied, the slot returns to Empty.
      state = State.Empty;
      RefreshAppearence();
    }
  }

  void StartTransfer() {
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    MemoryStream stream = new MemoryStream();
    Debug.Log(Application.persistentDataPath + "/encoded.ogg");

    // Copy the recorded samples
    var buffer = new float[clip.samples * clip.channels];
    clip.GetData(buffer, 0);
    var samples = buffer;

    float maxVolume = 0;

    // Convert to one channel
    if (clip.channels > 1) {
      samples = new float[clip.samples];
      for (int i = 0; i < samples.Length; i++) {
        for (int j = 0; j < clip.channels; j++) {
          samples[i] += buffer[i * clip.channels + j];
        }
        samples[i] /= clip.channels;
        float volume = Mathf.Abs(samples[i]);
        if (volume > maxVolume)
          maxVolume = volume;
      }
    }

    var start = 0;
    var end = samples.Length - 1;

    Debug.Log("RoboPlugin.CompressAudio " + samples);

    // Find indexes of where sounds start and end
    while (start < samples.Length && Mathf.Abs(samples[start]) < 0.05) {
      start++;
    }
    while (end >= 0 && Mathf.Abs(samples[end]) < 0.05) {
      end--;
    }

    // Use new array with samples from start to end
    float[] trimmed;
    // When only one sample is loud, start equals end and an empty array is sent.
    if (start < end) {
      trimmed = new float[end - start + 1];
      System.Array.Copy(samples, start, trimmed, 0, end - start + 1);
    }
    else {
      // No sound, create empty array
      trimmed = new float[0];
    }

    byte[] compressed = RoboPlugin.CompressAudio(trimmed);
    Debug.Log("path " + Application.persistentDataPath + "/encoded.ogg");
    stream.Write(compressed, 0, compressed.Length);
    Debug.Log("wrote");

    // TransferFinishedEvent matches on this file name.
    FileTransfer.Send(number + ".ogg", stream.ToArray());

    Debug.Log("close");
    clip = null;
  }

  /// <summary>
  /// Clears the slot here and asks the robot to delete the sound. The userSounds bit is left as it
  /// is.
  /// </summary>
  public void Delete() {
    state = State.Empty;
    RefreshAppearence();
    RoboInterface.DeleteSound((byte)number);
  }
  #endregion

  #region Helper
  void RefreshAppearence() {
    circle.SetActive(selected && (state == State.Empty || state == State.Full));
    background.sprite = state == State.Full ? full : empty;
    text.color = state == State.Full ? fullColor : emptyColor;
    // The label is 1-based, so slot 0 shows 1.
    text.text = state == State.Full ? (number + 1).ToString() : "+";
    text.gameObject.SetActive(!selected || state == State.Transferring);
    play.SetActive(selected && state == State.Full);
    start.SetActive(state == State.Empty && selected);
    stop.SetActive(state == State.Recording);
    delete.SetActive(state == State.Full && selected);
    progress.gameObject.SetActive(state == State.Recording);
    spinner.SetActive(state == State.Transferring);
    block.SetActive(state == State.Transferring);
  }
  #endregion
}
