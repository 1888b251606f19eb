/*
 * Sets per-language outline and shadow sizes for text effects at startup by matching the system
 * language against the serialized settings.
 */
using System;
using UnityEngine;

public class LanguageOrnamentAdapter : MonoBehaviour
{
    [SerializeField] private BetterOutline betterOutline;
    [SerializeField] private InnerOutline innerOutline;
    [SerializeField] private SoftShadow softShadow;
    [SerializeField] private LanguageSettings[] settings;

    private void Awake ()
    {
        // The enum name is lowercased, so SystemLanguage.French becomes "french" and entries must
        // be written in lowercase. The first matching entry wins, and with no match the effects
        // keep their serialized values.
        string language = Application.systemLanguage.ToString().ToLower();
        foreach (var languageSettings in settings)
        {
            if (languageSettings.language != language)
            {
                continue;
            }

            ApplySettings(languageSettings);
            break;
        }
    }

    private void ApplySettings (LanguageSettings settings)
    {
        betterOutline.effectDistance = new Vector2(settings.betterOutlineX, settings.betterOutlineY);
        innerOutline.outlineThickness = settings.innerOutline;
        softShadow.effectDistance = new Vector2(settings.softShadowX, settings.softShadowY);
    }

    [Serializable]
    public struct LanguageSettings
    {
        public string language;
        public float betterOutlineX;
        public float betterOutlineY;
        public float innerOutline;
        public float softShadowX;
        public float softShadowY;
    }
}
