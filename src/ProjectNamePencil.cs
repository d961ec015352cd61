/*
 * Each frame, places this object beside a text label. It measures the text's preferred width at
 * scale factor 1, moves this object to the label's position, then shifts it right by half that
 * width.
 */
using UnityEngine;
using UnityEngine.UI;
//======================================================================
// ProjectNamePencil
//======================================================================
public class ProjectNamePencil : MonoBehaviour {
  public Text text;
  RectTransform rectTransform;

  // Start is called before the first frame update
  void Start() {
    rectTransform = GetComponent<RectTransform>();
  }

  // Update is called once per frame
  void Update() {
    TextGenerationSettings textGenerationSettings = text.GetGenerationSettings(text.rectTransform.rect.size);
    textGenerationSettings.scaleFactor = 1;
    TextGenerator textGenerator = text.cachedTextGeneratorForLayout;
    float x = textGenerator.GetPreferredWidth(text.text, textGenerationSettings);
    float y = textGenerator.GetPreferredHeight(text.text, textGenerationSettings);
    rectTransform.position = text.rectTransform.position;
    // For a centred label, half the width moves the object from the label's middle to its right
    // end.
    rectTransform.localPosition += new Vector3(x / 2, 0, 0);
  }
}
