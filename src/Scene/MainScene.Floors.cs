using UnityEngine;

public partial class MainScene
{
    private void BuildFloors()
    {
    }
}
