/*
 * Concrete serializable list of booster details, built on the generic reorderable list.
 */
using GarnoNo;

[System.Serializable]
public class ReorderableBoosterList : ReorderableList<IdleBoosterDetails>
{
}
