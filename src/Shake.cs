using UnityEngine;

/// <summary>
/// Jitters its transform around the rest position while shakeDuration is above zero, counting it
/// down in real time, then puts the transform back at rest.
/// </summary>
public class Shake : MonoBehaviour
{
    public float shakeDuration;

    [SerializeField] private float shakeAmount = 0.1f;

    private Vector3 restPosition;
    private bool isShaking;

    private void Update()
    {
        if (shakeDuration > 0)
        {
            if (!isShaking)
            {
                restPosition = transform.localPosition;
                isShaking = true;
            }

            transform.localPosition = restPosition +
                                      new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeAmount;
            shakeDuration -= Time.unscaledDeltaTime;
        }
        else
        {
            StopShaking();
        }
    }

    private void OnDisable()
    {
        StopShaking();
    }

    private void StopShaking()
    {
        if (isShaking)
        {
            transform.localPosition = restPosition;
            isShaking = false;
        }

        shakeDuration = 0;
    }
}
