using System;

/// <summary>
/// Unlock terms of one floor: the player level it needs and its price.
/// </summary>
[Serializable]
public class FactorySettings
{
    public int RequiredLevel;
    public double UnlockPrice;
}
