/// <summary>
/// How a caught product finishes its crush: squashed by the press down to its collision limit, or
/// after its crush time.
/// </summary>
public enum ProductCrushType
{
    LineCollision, Timed
}
