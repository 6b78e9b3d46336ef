namespace UI.Views
{
    /// <summary>
    /// One achievement row as the achievement screen shows it: its text, the progress towards the
    /// current level's threshold and that level's reward.
    /// </summary>
    public class AchievementItemViewData
    {
        public string description = string.Empty;
        public int level;
        public int numLevels;
        public double progress;
        public double threshold;
        public bool thresholdMet;
        public int rewardAmount;
    }
}
