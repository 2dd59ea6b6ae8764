/*
 * Holds configuration keys and two flags, with FactoryKey and IsGather preset.
 */
using Firebase.RemoteConfig;

public class ConfigDetails
{
    public string FactoryKey = "factory_2a";
    public string ProductKey;
    public string MachineKey;
    public bool IsGather = true;
    public bool IsFactoriesUnlocked;
}
