/*
 * Receives Glossary's "LanguageChanged" broadcast and replaces the Text on this object with the
 * string set up for that language.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiLanguageText : MonoBehaviour {
    private Text   text_;
    [TextArea]
    public string english;
    [TextArea]
    public string german;
    [TextArea]
    public string russian;

    /// <summary>
    /// Looked up lazily on first use, so a broadcast that arrives early still finds the Text.
    /// </summary>
    private Text text {
        get {
            if (!text_) {
                text_ = GetComponent<Text>();
            }
            return text_;
        }
    }

    public void LanguageChanged(Glossary.Language language) {
        // Any value outside the three cases leaves the text unchanged.
        switch (language) {
            case Glossary.Language.English:
                text.text = english;
                break;

            case Glossary.Language.German:
                text.text = german;
                break;

            case Glossary.Language.Russian:
                text.text = russian;
                break;
        }
    }
}
