/*
 * Holds tournament settings as an asset: the entry gig, the opponent count, save paths and the
 * file name, burnout timing and revive cost, three prize tiers, and the weekdays tournaments run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Data
{
  public class TournamentData : ScriptableObject
  {
    [Tooltip("The saved tournamement opponent data will be compressed.")]
    public bool useZip = false;

    public int minGigToStart = 76;
    public int numberOfOpponents = 99;
    public string gameSavePath = "/GameSave";
    public string tournamentDataPath = "/TournamentData";
    public string filename = "tournamentSaveData";
    /// <summary>
    /// 21600 seconds is six hours.
    /// </summary>
    public float burnoutDurationInSeconds = 21600;
    public int burnoutReviveCost = 25;
    public string burnoutTitleLocString = "#BURNOUT";
    /// <summary>
    /// The {0} slot takes one value, in .NET composite format syntax.
    /// </summary>
    public string burnoutPopupLocString = "{0} has burned out!";

    public TournamentPrize firstPrize;
    public TournamentPrize secondPrize;
    public TournamentPrize thirdPrize;

    public List<DayOfWeek> tournamentDays;

    [Serializable]
    public struct TournamentPrize
    {
      public int threshold;
      public EventReward prize;
      public string tierDescription;
      public string tierSubstring;
    }
  }
}
