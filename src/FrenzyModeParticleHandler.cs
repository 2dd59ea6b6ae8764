using UnityEngine;

/// <summary>
/// A floor's frenzy effect. This object stays active, because Factory only calls it while it is
/// active in the hierarchy; its particle systems are switched on and played on start and stopped
/// on end.
/// </summary>
public class FrenzyModeParticleHandler : MonoBehaviour
{
    public void StartParticles()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
        {
            particle.gameObject.SetActive(true);
            particle.Play();
        }
    }

    public void StopParticles()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Stop();
        }
    }
}
