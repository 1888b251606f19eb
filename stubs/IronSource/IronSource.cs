// Stand-in for the IronSource ads SDK: the banner loads and interstitial and rewarded video play at once, reported through IronSourceEvents, prints one line per call.
using System;

public sealed class IronSource
{
    private bool initialized;

    private IronSource()
    {
    }

    public static IronSource Agent { get; } = new IronSource();

    public void init(string appKey)
    {
        initialized = true;
        Console.WriteLine($"[ads] init {appKey}");
    }

    public void loadBanner()
    {
        Console.WriteLine("[ads] banner loaded");
        IronSourceEvents.onBannerAdLoadedEvent?.Invoke();
    }

    public void destroyBanner()
    {
        Console.WriteLine("[ads] banner destroyed");
    }

    public void showInterstitial()
    {
        Console.WriteLine("[ads] interstitial shown");
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public bool isRewardedVideoAvailable()
    {
        // Here this is true as soon as init has run, whereas the real SDK answers true only once a
        // video has loaded.
        return initialized;
    }

    public void showRewardedVideo()
    {
        Console.WriteLine("[ads] rewarded video shown");
        // Here the reward is always ball × 3, whereas the real SDK takes it from the placement's
        // settings.
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("ball", 3));
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public sealed class IronSourcePlacement
{
    private readonly string rewardName;
    private readonly int rewardAmount;

    public IronSourcePlacement(string rewardName, int rewardAmount)
    {
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public int getRewardAmount()
    {
        return rewardAmount;
    }
}

public static class IronSourceEvents
{
    public static Action onBannerAdLoadedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;
}
