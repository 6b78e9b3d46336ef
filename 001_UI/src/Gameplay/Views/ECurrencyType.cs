namespace Gameplay.Views
{
    /// <summary>
    /// The currencies a collectable coin can carry; each has its own pool.
    /// </summary>
    public enum ECurrencyType
    {
        Soft,
        Hard,
        EventPoint,
    }
}
