/// <summary>
/// Crush effect of a product; ParticleManager maps each value to a pooled particle tag, and None
/// plays nothing.
/// </summary>
public enum CrushObject
{
    None,
    Egg1, Egg2, Egg3, Egg4,
    Hamburger1, Hamburger2, Hamburger3, Hamburger4,
    Fruit1, Fruit2, Fruit3, Fruit4,
    IceCream1, IceCream2, IceCream3, IceCream4,
    Phone1, Phone2, Phone3, Phone4,
    Money1, Money2, Money3, Money4,
    ColorToy1, ColorToy2, ColorToy3, ColorToy4,
    Ball1, Ball2, Ball3, Ball4,
    Can1, Can2, Can3, Can4,
    Clock1, Clock2, Clock3, Clock4,
    Patisserie1, Patisserie2, Patisserie3, Patisserie4,
    Explosive1, Explosive2, Explosive3, Explosive4,
    Juice1, Juice2, Juice3, Juice4,
    Diamond1, Diamond2, Diamond3, Diamond4,
    Snack1, Snack2, Snack3, Snack4,
    Dairy1, Dairy2, Dairy3, Dairy4,
    Pirate1, Pirate2, Pirate3
}
