using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited group of perks that share one fan price; the list order also numbers each
  /// perk's save key.
  /// </summary>
  public class PerkTier : ScriptableObject
  {
    public int m_Cost;
    public List<PerkData> m_Perks = new List<PerkData>();
  }
}
