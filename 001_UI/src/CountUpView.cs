using UnityEngine;
using GameClient.Localization;
using GameClient.Localization.UI;

/// <summary>
/// Used to display values that should count from one amount to another smoothly.
/// The source of the animation might be from a component, like a velocity, or a timer.
/// </summary>
[RequireComponent(typeof(LocalizedText))]
public class CountUpView : MonoBehaviour
{
    public int startAmount;
    public int endAmount;
    [Range(0.0f, 1.0f)]
    public float progress;

    /// <summary>
    /// Cached on enable; LateUpdate relies on it, so it only runs while enabled.
    /// </summary>
    [System.NonSerialized] LocalizedText m_TextComponent;

    #region MonoBehaviour methods.
    private void OnEnable()
    {
        m_TextComponent = GetComponent<LocalizedText>();
    }

    private void OnDisable()
    {
        m_TextComponent = null;
    }

    private void LateUpdate()
    {
        var interp = Mathf.Clamp01(progress);
        // The sum is rounded once (halves to even), so it stays between start and end, e.g. 1 to 1
        // at 0.5 gives 1; the ends give exactly start and end.
        int value = Mathf.RoundToInt(startAmount * (1-interp) + endAmount * interp);
        m_TextComponent.SetTemplateText(value.ToString());
    }
    #endregion // Monobehaviour methods.
}
