/// <summary>
/// The four upgrades every floor has; compared as ints with the upgrade data.
/// </summary>
public enum MachineUpgradeTypes
{
    MachineSize, MachineSpeed, LineSpeed, Production
}
