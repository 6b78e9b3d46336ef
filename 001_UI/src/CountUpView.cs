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
        // Each part is rounded on its own, halves to even, e.g. 0 to 10 at 0.25 gives 0 + 2 = 2; the
        // ends give exactly start and end.
        int value = Mathf.RoundToInt(startAmount * (1-interp)) + Mathf.RoundToInt(endAmount * interp);
        m_TextComponent.SetTemplateText(value.ToString());
    }
    #endregion // Monobehaviour methods.
}
