using HfxLocalization.UI;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one consumable: what it does, how strongly and for how long, and
  /// how it is shown in the shop and inventory.
  /// </summary>
  public class ConsumableData : ScriptableObject
  {
    public string m_ConsumableName = string.Empty;
    public Sprite m_ConsumableIcon;
    public EConsumableRarity m_Rarity;
    public EConsumableEffect m_Effect;
    /// <summary>
    /// The strength of the effect: a multiplier, a chance, a level count or a share, by effect.
    /// The gold pile uses it as the multiplier of its payout.
    /// </summary>
    public double m_EffectAmount;
    /// <summary>
    /// Seconds a timed effect lasts; the gold pile uses it as its number of coins.
    /// </summary>
    public float m_EffectDuration;
    /// <summary>
    /// Format string with $[id] placeholders: {0} is the effect amount (or the value the caller
    /// supplies) and {1} the duration.
    /// </summary>
    public string m_InfoString = string.Empty;

    /// <summary>
    /// Expands the info string's localization placeholders, then fills {0} with the given value
    /// when useValue is set (e.g. a gold pile's current payout), else with the effect amount, and
    /// {1} with the duration.
    /// </summary>
    public string GetFormatedAndLocalizedInfostring(bool useValue, string value = null)
    {
      string info = TextLocalizationHelper.ExpandLocPlaceholders(m_InfoString);
      return string.Format(info, useValue ? (object)value : m_EffectAmount, m_EffectDuration);
    }
  }
}
