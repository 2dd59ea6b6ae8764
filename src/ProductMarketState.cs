/// <summary>
/// Cast to int for the Animator "State" parameter; None means not yet known.
/// </summary>
public enum ProductMarketState
{
    None, Locked, Unlocked, Available, NotEnoughCurrency, Completed, UpgradeBlocked
}
