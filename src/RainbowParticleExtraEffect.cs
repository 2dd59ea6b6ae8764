/*
 * Sweeps a trail through a half turn. The trail is cleared and starts emitting at zero rotation,
 * then the local Z rotation goes from 0 to 180 degrees over 0.4 seconds before emission stops.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;

public class RainbowParticleExtraEffect : ParticleSystemExtraEffect
{
    [SerializeField] private TrailRenderer trail;

    public override void Play()
    {
        StartCoroutine(EffectRoutine());
    }

    private IEnumerator EffectRoutine()
    {
        float timer = 0f;
        float animTime = 0.4f;
        trail.Clear();

        transform.localRotation = Quaternion.identity;
        trail.emitting = true;
        yield return null;

        while (timer < animTime)
        {
            timer += TimeManager.DeltaTime;
            float t = timer / animTime;
            // E.g. 0.2 seconds in, t is 0.5 and the angle is 90 degrees.
            float angle = Mathf.Lerp(0f, 180f, t);
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            yield return null;
        }
        
        trail.emitting = false;
    }
}
