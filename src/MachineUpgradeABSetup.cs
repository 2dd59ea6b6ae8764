/*
 * One A/B variant holding machine upgrade detail groups; ABManager selects it by VersionKey.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FactoryMachineUpgrades
{
    public List<IdleMachineDetails> Details;
}

public class MachineUpgradeABSetup : ScriptableObject
{
    public string VersionKey;
    public List<FactoryMachineUpgrades> MachineUpgradeList;
}
