using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page offering, once a level, to continue after the last ball.
/// </summary>
public sealed class ContinuePage : Singleton<ContinuePage>
{
    /// <summary>
    /// Content shown while the page is open.
    /// </summary>
    [SerializeField]
    private GameObject page = null;
    [SerializeField]
    private Button continueButton = null;
    [SerializeField]
    private Button skipButton = null;

    /// <summary>
    /// Handler of the decision.
    /// </summary>
    private System.Action<bool> onDecided;
    /// <summary>
    /// Has the page been offered during this level?
    /// </summary>
    private bool shown;

    protected override void Awake()
    {
        base.Awake();

        continueButton.onClick.AddListener(() => Decide(true));
        skipButton.onClick.AddListener(() => Decide(false));
        page.SetActive(false);
    }

    protected override void OnRefresh(Level level)
    {
        shown = false;
        page.SetActive(false);
    }

    /// <summary>
    /// Open the page, or return false when the level has had its continuation.
    /// </summary>
    public bool Show(System.Action<bool> onDecided)
    {
        if (shown)
        {
            return false;
        }
        shown = true;
        this.onDecided = onDecided;
        page.SetActive(true);
        return true;
    }

    private void Decide(bool decision)
    {
        page.SetActive(false);
        onDecided(decision);
    }
}
