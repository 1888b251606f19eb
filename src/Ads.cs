using PeldaLio.Realbox;

/// <summary>
/// Banner, interstitials and rewarded videos through IronSource; a premium player sees none.
/// </summary>
public sealed class Ads : Singleton<Ads>
{
    private const string APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

    /// <summary>
    /// Handler of the interstitial playing.
    /// </summary>
    private System.Action onInterstitialClosed;
    /// <summary>
    /// Handler of the rewarded video playing.
    /// </summary>
    private System.Action<bool> onVideoWatched;
    /// <summary>
    /// Has the video playing granted its reward?
    /// </summary>
    private bool rewarded;

    protected override void Awake()
    {
        base.Awake();

        IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnVideoRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnVideoClosed;
        IronSource.Agent.init(APP_KEY);
    }

    /// <summary>
    /// Loaded once the banner background listens for it.
    /// </summary>
    private void Start()
    {
        if (!Premium.IsPremium())
        {
            IronSource.Agent.loadBanner();
        }
    }

    public void ShowInterstitial(System.Action onClosed)
    {
        if (Premium.IsPremium())
        {
            onClosed();
            return;
        }
        onInterstitialClosed = onClosed;
        IronSource.Agent.showInterstitial();
    }

    private void OnInterstitialClosed()
    {
        System.Action handler = onInterstitialClosed;
        onInterstitialClosed = null;
        if (handler != null)
        {
            handler();
        }
    }

    /// <summary>
    /// onWatched tells whether the reward was granted; onFailedToShow runs when no video can be shown.
    /// </summary>
    public void ShowRewardedVideo(System.Action<bool> onWatched, System.Action onFailedToShow)
    {
        if (!IronSource.Agent.isRewardedVideoAvailable())
        {
            onFailedToShow();
            return;
        }
        onVideoWatched = onWatched;
        rewarded = false;
        IronSource.Agent.showRewardedVideo();
    }

    private void OnVideoRewarded(IronSourcePlacement placement)
    {
        rewarded = true;
    }

    private void OnVideoClosed()
    {
        System.Action<bool> handler = onVideoWatched;
        onVideoWatched = null;
        if (handler != null)
        {
            handler(rewarded);
        }
    }

    protected override void OnPurchased(string productID)
    {
        if (Premium.IsPremium())
        {
            IronSource.Agent.destroyBanner();
        }
    }
}
