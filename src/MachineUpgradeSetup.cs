/*
 * Upgradeable item setup that adds an image, header text and an upgrade type.
 */
using GarnoNo.Economy;
using UnityEngine;

public class MachineUpgradeSetup : UpgradeableItemSetup
{
    [Header("Machine Details")]
    public Sprite Image;
    public string Header;

    public MachineUpgradeTypes Type;
}
