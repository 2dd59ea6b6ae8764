using UnityEngine;

public partial class MainScene
{
    private void BuildPopups()
    {
    }

    private void BuildTutorial()
    {
    }
}
