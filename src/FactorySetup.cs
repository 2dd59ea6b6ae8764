/*
 * A factory list variant that ABManager selects by matching VersionKey.
 */
using System.Collections.Generic;
using UnityEngine;

public class FactorySetup : ScriptableObject
{
    public string VersionKey;
    public List<FactorySettings> Factories;
}
