/*
 * Serializable booster details type, closing the generic booster base over the booster setup.
 */
using System;

[System.Serializable]
public class IdleBoosterDetails : Booster<BoosterSetup>
{
}
