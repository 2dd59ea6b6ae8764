/*
 * Plays this object's particle system while the given booster type is active and stops it when the
 * booster ends. A coroutine started in Start polls this once per second.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class BoosterParticleHandler : RGMonoBehaviour
{
    [SerializeField] private BoosterType type;

    private ParticleSystem ps;
    private bool isActive;

    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();

        StartCoroutine(BoosterChecker());
    }


    IEnumerator BoosterChecker()
    {
        while (true)
        {
            // isActive makes Play and Stop fire only on transitions rather than on every poll.
            if (!isActive && MarketManager.Instance.IsBoosterActive(type))
            {
                isActive = true;
                ps.Play(true);
            }

            if (isActive && !MarketManager.Instance.IsBoosterActive(type))
            {
                isActive = false;
                ps.Stop(true);
            }

            yield return new WaitForSeconds(1);
        }
    }
}
