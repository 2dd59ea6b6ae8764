/*
 * Plays a pooled particle effect. Awake caches the particle system and any child extra effects.
 * Play activates the object and starts the system and every extra effect, and a coroutine calls
 * Deactivate once the system has stopped playing.
 */
using System.Collections;
using UnityEngine;
using GarnoNo;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemHandler : PoolableObject
{
    private ParticleSystem ps;
    private ParticleSystemExtraEffect[] extraEffects;

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        extraEffects = GetComponentsInChildren<ParticleSystemExtraEffect>();
    }

    public void Play()
    {
        // Activation comes first, because Unity will not start a coroutine on an inactive object.
        gameObject.SetActive(true);
        
        StopCoroutine("PlayRoutine");
        StartCoroutine(PlayRoutine());

        if (extraEffects != null)
        {
            foreach (var effect in extraEffects)
                effect.Play();
        }
    }

    public void SetColor(Color color)
    {
        ParticleSystem.MainModule main = ps.main;
        main.startColor = color;
    }

    private IEnumerator PlayRoutine()
    {
        ps.Play();

        yield return new WaitUntil(() => { return !ps.isPlaying; });

        Deactivate();
    }

    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }
}
