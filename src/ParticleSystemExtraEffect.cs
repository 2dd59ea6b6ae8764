/*
 * Base component for extra effects; each subclass defines what Play starts.
 */
using UnityEngine;

using GarnoNo;




public abstract class ParticleSystemExtraEffect : RGMonoBehaviour
{
    public abstract void Play();
}
