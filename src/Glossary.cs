/*
 * Holds the current language and a collapsible column of language buttons. Each SelectLanguage
 * call toggles the column open or closed and may switch the language. Start and any language
 * change broadcast "LanguageChanged" to this object and its children, where MultiLanguageText
 * components pick it up.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class Glossary : MonoBehaviour {
    public enum Language {
        English,
        German,
        Russian
    }

    public RectTransform   languageButtonCircle;
    public RectTransform[] languageButtons;

    private Language language;
    private bool     languagesExpanded;

    public Language CurrentLanguage {
        get { return language; }
    }

    private void Start() {
        // While collapsed, only the selected language's button is visible.
        for (var i = 0; i < languageButtons.Length; i++)
            languageButtons[i].gameObject.SetActive(i == (int) language);

        BroadcastLanguage();
    }

    /// <summary>
    /// Every call toggles the expanded state. A negative index only toggles, leaving the language
    /// unchanged.
    /// </summary>
    public void SelectLanguage(int index) {
        languagesExpanded = !languagesExpanded;

        var oldLanguage = language;

        if (index >= 0)
            language = (Language) index;

        if (languagesExpanded)
            for (var i = 0; i < languageButtons.Length; i++)
                languageButtons[i].gameObject.SetActive(true);
        else
            for (var i = 0; i < languageButtons.Length; i++)
                languageButtons[i].gameObject.SetActive(i == (int) language);

        // A tween toward 1 grows the circle from 140×140 to 140×420. Button i sits at y = -70 -
        // 140i (-70, -210, -350), and the selected button slides from the top slot to its own
        // slot. Collapsing runs the same path in reverse.
        TweenFactory.Tween(languageButtonCircle, languagesExpanded ? 0f : 1f, languagesExpanded ? 1f : 0f, 0.2f, TweenScaleFunctions.QuadraticEaseInOut,
                                                 t => {
                                                     languageButtonCircle.sizeDelta = Vector2.Lerp(new Vector2(140f, 140f), new Vector2(140f, 420f), t.CurrentValue);

                                                     for (var i = 0; i < languageButtons.Length; i++)
                                                         if (i == (int) language)
                                                             languageButtons[i].localPosition = Vector3.Lerp(new Vector3(0f, -70f,    0f),
                                                                                                new Vector3(0f, -70 - 140 * i, 0f),
                                                                                                t.CurrentValue);
                                                         else
                                                             languageButtons[i].localPosition = new Vector3(0f, -70 - 140 * i, 0f);

                                                 });

        if (language != oldLanguage) BroadcastLanguage();
    }

    private void BroadcastLanguage() {
        BroadcastMessage("LanguageChanged", language, SendMessageOptions.DontRequireReceiver);
    }
}
