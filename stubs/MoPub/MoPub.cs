// Stands in for the MoPub ads SDK's static API (MoPub.requestInterstitialAd & co.): no ad network
// is reached; every request is answered through MoPubManager's events on the next frames.

/// <summary>
/// Ad requests as the game makes them; MoPubManager raises what follows each one.
/// </summary>
public static class MoPub
{
    /// <summary>
    /// The ad loads on the next frame (onInterstitialLoadedEvent).
    /// </summary>
    public static void requestInterstitialAd(string adUnitId, string keywords)
    {
        MoPubManager.LoadInterstitial(adUnitId);
    }

    /// <summary>
    /// A loaded ad is shown on the next frame and dismissed on the one after; an ad not loaded
    /// fails (onInterstitialFailedEvent).
    /// </summary>
    public static void showInterstitialAd(string adUnitId)
    {
        MoPubManager.ShowInterstitial(adUnitId);
    }

    /// <summary>
    /// The video loads on the next frame (onRewardedVideoLoadedEvent).
    /// </summary>
    public static void requestRewardedVideo(string adUnitId)
    {
        MoPubManager.LoadRewardedVideo(adUnitId);
    }

    /// <summary>
    /// A loaded video is shown on the next frame, then plays to the end: its reward and its close
    /// come on the frame after. A video not loaded fails to play.
    /// </summary>
    public static void showRewardedVideo(string adUnitId)
    {
        MoPubManager.ShowRewardedVideo(adUnitId);
    }
}
