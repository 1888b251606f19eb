using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Consent of the player, saved, and the page asking for it until answered.
/// </summary>
public sealed class GDPR : MonoBehaviour
{
    private const string AGE_CONSENT_KEY = "31870164295830174652";
    private const string ANALYTICS_CONSENT_KEY = "74019265830172946501";

    public static readonly UnityEvent<bool> onAgeConsentChanged = new UnityEvent<bool>();
    public static readonly UnityEvent<bool> onAnalyticsConsentChanged = new UnityEvent<bool>();

    /// <summary>
    /// Consents to both.
    /// </summary>
    [SerializeField]
    private Button acceptButton = null;
    /// <summary>
    /// Consents to the age only.
    /// </summary>
    [SerializeField]
    private Button ageOnlyButton = null;

    /// <summary>
    /// Is the player old enough to be followed?
    /// </summary>
    public static bool ageConsent
    {
        get { return Data.LoadBool(AGE_CONSENT_KEY, false); }
        set { Save(AGE_CONSENT_KEY, value, onAgeConsentChanged); }
    }

    /// <summary>
    /// Does the player accept analytics?
    /// </summary>
    public static bool analyticsConsent
    {
        get { return Data.LoadBool(ANALYTICS_CONSENT_KEY, false); }
        set { Save(ANALYTICS_CONSENT_KEY, value, onAnalyticsConsentChanged); }
    }

    /// <summary>
    /// Save a consent and tell the listeners if it changed.
    /// </summary>
    private static void Save(string key, bool value, UnityEvent<bool> onChanged)
    {
        bool changed = value != Data.LoadBool(key, false);
        Data.SaveBool(key, value);
        if (changed)
        {
            onChanged.Invoke(value);
        }
    }

    private void Awake()
    {
        acceptButton.onClick.AddListener(OnAccept);
        ageOnlyButton.onClick.AddListener(OnAgeOnly);
        // Answered once, the page is not shown again.
        gameObject.SetActive(!Data.HasKey(AGE_CONSENT_KEY));
    }

    private void OnAccept()
    {
        // Analytics first, so the age consent finds it given.
        analyticsConsent = true;
        ageConsent = true;
        gameObject.SetActive(false);
    }

    private void OnAgeOnly()
    {
        analyticsConsent = false;
        ageConsent = true;
        gameObject.SetActive(false);
    }
}
