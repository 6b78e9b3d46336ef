namespace UI.Views
{
    /// <summary>
    /// The bottom menu tabs; each value is also the tab's index in MenuButtonsView's button array.
    /// </summary>
    public enum EMenuIndex
    {
        Hero = 0,
        Sidekick = 1,
        Rewind = 2,
        Shop = 3,
    }
}
