/// <summary>
/// Cast to int for the Animator "State" parameter: Available 0, NotEnoughCurrency 1, Completed 2,
/// UpgradeBlocked 3.
/// </summary>
public enum MachineUpgradeState
{
    Available, NotEnoughCurrency, Completed, UpgradeBlocked
}
