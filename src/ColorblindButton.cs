using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple button to display colorblind colors which allow players with colorblindness to still play.
/// </summary>
public sealed class ColorblindButton : Singleton<ColorblindButton>
{
    /// <summary>
    /// Save key to detect if player has changed the value.
    /// </summary>
    private const string SAVE_KEY = "99895409514569410984";

    /// <summary>
    /// Is the value on currently being modified?
    /// </summary>
    private static bool isLoaded = false;
    /// <summary>
    /// Is it activated?
    /// </summary>
    private static bool m_isOn = false;
    /// <summary>
    /// Has the player activated colorblind colors?
    /// </summary>
    public static bool isOn
    {
        get
        {
            if (!isLoaded)
            {
                // Loaded from storage on the first read only. Changing SAVE_KEY drops every stored
                // preference.
                m_isOn = Data.LoadBool(SAVE_KEY, false);
                isLoaded = true;
            }
            return m_isOn;
        }
        set
        {
            // Every change is saved. isLoaded is left as is, so a later first read loads the value
            // just saved.
            m_isOn = value;
            Data.SaveBool(SAVE_KEY, value);
        }
    }

    /// <summary>
    /// Interface element ton detect user input.
    /// </summary>
    private Button button;
    /// <summary>
    /// Which icon to display depending on colorblind value.
    /// </summary>
    private Image onIcon;
    /// <summary>
    /// Which icon to display depending on colorblind value.
    /// </summary>
    private Image offIcon;
    /// <summary>
    /// Animation played when displaying itself.
    /// </summary>
    private Animatronic.Value timer;
    /// <summary>
    /// Ele scaled to smoothly show/hide it.
    /// </summary>
    private Transform child;
    /// <summary>
    /// Is button displayed?
    /// </summary>
    private bool visible = false;

    /// <summary>
    /// Initialize memory.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The icons are the first two children of the first child, which OnScaleChanged also
        // scales.
        onIcon = transform.GetChild(0).GetChild(0).GetComponent<Image>();
        offIcon = transform.GetChild(0).GetChild(1).GetComponent<Image>();

        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        timer = new Animatronic.Value(2, Animatronic.Value.LerpType.MagicalSinus, OnScaleChanged);

        child = transform.GetChild(0);
        // Icons are synced before the first appearance, so the stored preference shows at once.
        SyncUI();

        timer.PlayForward();
    }

    /// <summary>
    /// Change colorblind value and resync UI.
    /// </summary>
    void OnClick()
    {
        isOn = !isOn;
        SyncUI();

        if (isOn)
        {
            Analytics.SendDesignEvent("Player:Chose:ColorblindOn");
        }
        else
        {
            Analytics.SendDesignEvent("Player:Chose:ColorblindOff");
        }

        // Also sync blocks and shooter.
        Block.SyncColorblind();

        // Redrawing makes Tower.GetColor read the new palette. It also picks a new colour index
        // rather than only repainting.
        Shooter.i.ForceChangeColor();
    }

    /// <summary>
    /// Switch between icon colors.
    /// </summary>
    private void SyncUI()
    {
        if (isOn)
        {
            onIcon.enabled = true;
            offIcon.enabled = false;
        }
        else
        {
            onIcon.enabled = false;
            offIcon.enabled = true;
        }
    }

    /// <summary>
    /// Show the UI during the aiming stage so player can change preference anytime at first try.
    /// </summary>
    protected override void OnRefresh(Level level)
    {
        // Shown again at every level refresh.
        timer.PlayForward();
        visible = true;
    }

    /// <summary>
    /// Hide UI because it's not accessible during Board animation, player must act relatively quickly.
    /// </summary>
    protected override void OnLevelStarted()
    {
        // visible guards against playing the hide animation again when the button is already
        // hidden.
        if (!visible)
        {
            // Don't fall into the trap, this button may be hidden as well by its parent animator.
            return;
        }

        visible = false;
        timer.PlayBackward();
    }

    /// <summary>
    /// Animate scales at appearance or disappearance.
    /// </summary>
    private void OnScaleChanged(float s)
    {
        child.localScale = new Vector3(s, s, s);
    }
}
