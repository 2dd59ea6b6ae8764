using GarnoNo;
using UnityEngine;

public class GearRotator : MonoBehaviour
{
    /// <summary>
    /// Degrees per second for each unit of line speed; negative turns clockwise, as for a belt
    /// moving right.
    /// </summary>
    [SerializeField] private float rotateFactor = -90;

    public void RotateGear(float lineSpeed)
    {
        transform.Rotate(0, 0, lineSpeed * rotateFactor * TimeManager.DeltaTime);
    }
}
