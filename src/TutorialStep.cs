/// <summary>
/// Declared in tutorial order, because TutorialManager compares saved steps with &lt;= and &gt;=.
/// </summary>
public enum TutorialStep
{
    Welcome, UnlockItem, ProductReady, CrushItem, CollectMoney, HireOperator, Frenzy, UpperFloors, Finished
}
