namespace GameClient.Localization
{
    /// <summary>
    /// The languages the game's string table can ship in. Each name is also the name of the
    /// resource its table is loaded from.
    /// </summary>
    public enum ELocalization
    {
        english,
        french,
        german,
        italian,
        spanish,
        portuguese,
        russian,
        japanese,
        korean,
        chinese,
        chineseTraditional,
    }
}
