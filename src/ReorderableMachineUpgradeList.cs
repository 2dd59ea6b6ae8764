/*
 * Concrete serializable list of machine upgrade details, built on the generic reorderable list.
 */
using GarnoNo;

[System.Serializable]
public class ReorderableMachineUpgradeList : ReorderableList<IdleMachineDetails>
{
}
