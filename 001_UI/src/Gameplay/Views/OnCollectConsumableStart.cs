namespace Gameplay.Views
{
    /// <summary>
    /// Raised once when a dropped consumable is collected, by a tap or when its time runs out.
    /// </summary>
    public delegate void OnCollectConsumableStart();
}
