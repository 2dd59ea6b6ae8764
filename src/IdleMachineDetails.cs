/*
 * Serializable machine upgrade type, closing the generic upgradeable item over the machine upgrade
 * setup.
 */
using GarnoNo.Economy;

[System.Serializable]
public class IdleMachineDetails : UpgradeableItem<MachineUpgradeSetup>
{
}
