/*
 * Spins the object about Z at RotateSpeed full turns per second of TimeManager's delta time.
 */
using UnityEngine;

public class LoadingGearRotator : GarnoNo.RGMonoBehaviour
{
    [SerializeField] private float RotateSpeed = 1;

    private void Update()
    {
        transform.Rotate(0, 0, RotateSpeed * 360 * GarnoNo.TimeManager.DeltaTime);
    }
}
