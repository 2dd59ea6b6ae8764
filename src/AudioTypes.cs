/*
 * Lists every sound effect the game can request by name; TutorialScreen and ZoomButton pass
 * members such as Popup and ButtonClick to SoundManager.PlaySound. Members get implicit numbers
 * from zero in declaration order. Inserting or reordering a member shifts the number of each
 * member after it, while appending at the end keeps existing numbers.
 */
using UnityEngine;

public enum AudioTypes
{
    ButtonClick, Factory1, Factory2, Factory3, Outside, 

    /// <summary>
    /// Item sounds come in Crush and Stuck pairs for each numbered variant; SpecialItemRuby also
    /// has a Spawn entry.
    /// </summary>
    AlarmClock1Crush, AlarmClock1Stuck, AlarmClock2Crush, AlarmClock2Stuck, AlarmClock3Crush, AlarmClock3Stuck,
    BasketBall1Crush, BasketBall1Stuck, BasketBall2Crush, BasketBall2Stuck, BasketBall3Crush, BasketBall3Stuck, BasketBall4Crush, BasketBall4Stuck,
    Can1Crush, Can1Stuck, Can2Crush, Can2Stuck, Can3Crush, Can3Stuck,
    ColorBomb1Crush, ColorBomb1Stuck, ColorBomb2Crush, ColorBomb2Stuck, ColorBomb3Crush, ColorBomb3Stuck,
    Dynamite1Crush, Dynamite1Stuck, Dynamite2Crush, Dynamite2Stuck, Dynamite3Crush, Dynamite3Stuck, Dynamite4Crush, Dynamite4Stuck,
    Egg1Crush, Egg1Stuck, Egg2Crush, Egg2Stuck,
    Fruit1Crush, Fruit1Stuck, Fruit2Crush, Fruit2Stuck, Fruit3Crush, Fruit3Stuck,
    FruitJuice1Crush, FruitJuice1Stuck, FruitJuice2Crush, FruitJuice2Stuck, FruitJuice3Crush, FruitJuice3Stuck, FruitJuice4Crush, FruitJuice4Stuck,
    Hamburger1Crush, Hamburger1Stuck, Hamburger2Crush, Hamburger2Stuck, Hamburger3Crush, Hamburger3Stuck, Hamburger4Crush, Hamburger4Stuck,
    IceCream1Crush, IceCream1Stuck, IceCream2Crush, IceCream2Stuck, IceCream3Crush, IceCream3Stuck,
    Patisserie1Crush, Patisserie1Stuck, Patisserie2Crush, Patisserie2Stuck, Patisserie3Crush, Patisserie3Stuck, Patisserie4Crush, Patisserie4Stuck,
    Phone1Crush, Phone1Stuck, Phone2Crush, Phone2Stuck,
    PiggyBank2Crush, PiggyBank2Stuck, PiggyBank3Crush, PiggyBank3Stuck,
    SpecialItemRubyCrush, SpecialItemRubySpawn, SpecialItemRubyStuck,
    Dairy1Crush, Dairy1Stuck, Dairy2Crush, Dairy2Stuck, Dairy3Crush, Dairy3Stuck,
    Snack1Crush, Snack1Stuck, Snack2Crush, Snack2Stuck, Snack3Crush, Snack3Stuck,
    PiggyBank1Crush, PiggyBank1Stuck,

    Popup, PopupCollect,
    ItemUnlock, ItemUpgrade, ItemCantUpgrade, MachineUnlock, MachineUpgrade, MachineCantUpgrade, Booster, TabSelect, BonusAvailable,
    LevelUp,
    CashCollect, Woosh, 
    Evolve,
    Chime, ShutterOpen,
    /// <summary>
    /// Machine sounds pair Start with Stop per numbered machine; the Phone3 and Pirate item pairs
    /// sit after the interface sounds, so their numbers follow those.
    /// </summary>
    MachineStart, MachineStop, Machine2Start, Machine2Stop, Machine3Start, Machine3Stop,
    FrenzyLoop, FrenzySteam, FrenzySpark,
    Phone3Crush, Phone3Stuck,
    Pirate1Crush, Pirate1Stuck, Pirate2Crush, Pirate2Stuck, Pirate3Crush, Pirate3Stuck
}
