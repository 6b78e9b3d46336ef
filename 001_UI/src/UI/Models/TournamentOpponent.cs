/*
 * Serializable opponent entry holding a name, per-stage times and a previous rank; GetLevel maps
 * elapsed tournament time to the stage reached.
 */
using UnityEngine;
using BelroLix.Houston.DataModel;

namespace UI.Models
{
    [System.Serializable]
    public struct TournamentOpponent
    {
        public string opponentName;
        public int[] times;
        public int previousRank;

        public TournamentOpponent(string opName, int[] levelTimes)
        {
            opponentName = opName;
            times = levelTimes;
            previousRank = 0;
        }

        /// <summary>
        /// Counts the times strictly below the given time and adds one. With times 30, 70 and 120,
        /// an elapsed time of 70 returns 2, and any time past all of them returns 4.
        /// </summary>
        public int GetLevel(int timeFromTournamentStart)
        {
            int index = 0;
            while (index < times.Length && times[index] < timeFromTournamentStart)
            {
                index++;
            }
            return index + 1;
        }
    }
}
