namespace Assets.Scripts.Online.Controllers
{
    /// <summary>
    /// An item the user owns in the online store, and how many of it.
    /// </summary>
    public struct UserItem
    {
        public uint id;
        public uint amount;
    }
}
