// Stands in for the MoPub ads SDK's MoPubManager (the scene object that turns the native ad
// callbacks into static events): it keeps which ads are loaded and raises the events of each
// request on the next frames, from its own object, made on the first request.

using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    /// <summary>
    /// What a finished rewarded video grants; the game reads nothing from it.
    /// </summary>
    public class RewardedVideoData
    {
    }

    public static event Action onInterstitialLoadedEvent;
    public static event Action onInterstitialFailedEvent;
    public static event Action onInterstitialShownEvent;
    public static event Action onInterstitialDismissedEvent;
    public static event Action onInterstitialExpiredEvent;
    public static event Action onInterstitialClickedEvent;

    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
    public static event Action<string> onRewardedVideoClosedEvent;
    public static event Action<string> onRewardedVideoLeavingApplicationEvent;

    private static MoPubManager s_Instance;

    private static readonly HashSet<string> s_LoadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> s_LoadedRewardedVideos = new HashSet<string>();

    private readonly Queue<Action> m_Pending = new Queue<Action>();

    /// <summary>
    /// Runs the events due this frame; events they post wait for the next frame.
    /// </summary>
    private void Update()
    {
        for (int count = m_Pending.Count; count > 0; count--)
        {
            m_Pending.Dequeue()();
        }
    }

    /// <summary>
    /// The events' handlers and the loaded ads belong to the game this object ran with, so a
    /// game started after it (the host's reset) starts clean.
    /// </summary>
    private void OnDestroy()
    {
        onInterstitialLoadedEvent = onInterstitialFailedEvent = onInterstitialShownEvent = null;
        onInterstitialDismissedEvent = onInterstitialExpiredEvent = onInterstitialClickedEvent = null;
        onRewardedVideoLoadedEvent = onRewardedVideoFailedEvent = onRewardedVideoExpiredEvent = null;
        onRewardedVideoShownEvent = onRewardedVideoFailedToPlayEvent = onRewardedVideoClosedEvent = null;
        onRewardedVideoLeavingApplicationEvent = null;
        onRewardedVideoReceivedRewardEvent = null;
        s_LoadedInterstitials.Clear();
        s_LoadedRewardedVideos.Clear();
    }

    private static void NextFrame(Action action)
    {
        if (s_Instance == null)
        {
            s_Instance = new GameObject("MoPubManager").AddComponent<MoPubManager>();
            DontDestroyOnLoad(s_Instance.gameObject);
        }

        s_Instance.m_Pending.Enqueue(action);
    }

    internal static void LoadInterstitial(string adUnitId)
    {
        NextFrame(() =>
        {
            s_LoadedInterstitials.Add(adUnitId);
            onInterstitialLoadedEvent?.Invoke();
        });
    }

    internal static void ShowInterstitial(string adUnitId)
    {
        if (!s_LoadedInterstitials.Remove(adUnitId))
        {
            NextFrame(() => onInterstitialFailedEvent?.Invoke());
            return;
        }

        NextFrame(() =>
        {
            onInterstitialShownEvent?.Invoke();
            NextFrame(() => onInterstitialDismissedEvent?.Invoke());
        });
    }

    internal static void LoadRewardedVideo(string adUnitId)
    {
        NextFrame(() =>
        {
            s_LoadedRewardedVideos.Add(adUnitId);
            onRewardedVideoLoadedEvent?.Invoke(adUnitId);
        });
    }

    internal static void ShowRewardedVideo(string adUnitId)
    {
        if (!s_LoadedRewardedVideos.Remove(adUnitId))
        {
            NextFrame(() => onRewardedVideoFailedToPlayEvent?.Invoke("No video loaded for " + adUnitId));
            return;
        }

        NextFrame(() =>
        {
            onRewardedVideoShownEvent?.Invoke(adUnitId);
            NextFrame(() =>
            {
                onRewardedVideoReceivedRewardEvent?.Invoke(new RewardedVideoData());
                onRewardedVideoClosedEvent?.Invoke(adUnitId);
            });
        });
    }
}
