/*
 * Asset describing a booster: image, save key, time added, description and type.
 */
using GarnoNo;
using UnityEngine;

public class BoosterSetup : ScriptableObject
{
    [Header("Booster Details")]
    public Sprite Image;
    public string SaveKey;
    public int TimeAdd;
    public string Description;

    public BoosterType Type;
}
