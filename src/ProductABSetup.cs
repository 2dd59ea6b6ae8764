/*
 * One A/B product variant; ABManager matches its VersionKey to ProductKey and returns
 * ProductsForFactory.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FactoryProducts
{
    public List<IdleProductDetails> ProductsForFactory;
}

public class ProductABSetup : ScriptableObject
{
    public string VersionKey;
    public List<FactoryProducts> ProductsForFactory;
}
