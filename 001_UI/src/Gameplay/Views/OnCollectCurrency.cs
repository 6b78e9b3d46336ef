namespace Gameplay.Views
{
    /// <summary>
    /// Raised with a currency and an amount when coins start flying to their counter and when
    /// they reach it.
    /// </summary>
    public delegate void OnCollectCurrency(ECurrencyType type, double value);
}
