using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main scene's data (the ScriptableObject assets), in the plainest values that work.
/// </summary>
public class GameAssets
{
    public ProductABSetup Products;
    public ProductABSetup AllProducts;
    public MachineUpgradeABSetup MachineUpgrades;
    public FactorySetup Floors;
    public IdleProductDetails SpecialProduct;
    public ReorderableBoosterList Boosters;
    public LevelSettings Level;
    public GameSettings Game;
    public NotificationSettings Notifications;
    public EvilFaceSettings Faces;
    public ReorderableList_AudioClip Clips;
    public ReorderableList_AudioMixerGroup Groups;
    public Sprite Blank;

    public GameAssets()
    {
    }
}
