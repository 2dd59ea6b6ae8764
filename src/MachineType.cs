/// <summary>
/// Enumerates machine kinds; the enum declares a single member, Hard.
/// </summary>
public enum MachineType
{
    Hard
}
