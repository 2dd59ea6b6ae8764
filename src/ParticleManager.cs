/*
 * Plays particle effects at world positions through static calls on the singleton. Crush and
 * splash requests are only queued. A coroutine started in Start takes at most one of each per
 * frame, in the order they were added, and plays it. A splash reuses one shared pair of particle
 * systems tinted to the request's colour, while a crush plays a pooled effect whose tag is chosen
 * from the object type. Special appear and special effects skip the queues and play at once.
 */
using System.Collections;

using UnityEngine;

using GarnoNo;
using System.Collections.Generic;

public class ParticleManager : MonoSingleton<ParticleManager>
{
    /// <summary>
    /// One queued request. Crush requests fill Type and splash requests fill Color, leaving the
    /// other field at its default.
    /// </summary>
    private struct ParticleCommand
    {
        public Vector3 Pos;
        public CrushObject Type;
        public Color Color;
    }

    /// <summary>
    /// Each of these is a single instance that is moved to each requested position rather than
    /// spawned anew.
    /// </summary>
    [SerializeField] private ParticleSystemHandler splashParticleMain;
    [SerializeField] private ParticleSystem splashParticleSub;
    [SerializeField] private ParticleSystem specialAppearParticle;
    [SerializeField] private ParticleSystem specialParticle;

    /// <summary>
    /// These lists are created in Awake, so a crush or splash queued in another object's Start is
    /// kept until CommandRoutine runs it.
    /// </summary>
    private List<ParticleCommand> crushCommands;
    private List<ParticleCommand> splashCommands;

    void Awake()
    {
        crushCommands = new List<ParticleCommand>();
        splashCommands = new List<ParticleCommand>();
    }

    void Start()
    {
        // The queues exist from Awake but are only drained once this coroutine runs.
        StartCoroutine(CommandRoutine());
    }

    IEnumerator CommandRoutine()
    {
        while (true)
        {
            // Only the head of each list is handled per frame, so five crushes queued in one frame
            // play over five frames.
            if (crushCommands.Count > 0)
            {
                var command = crushCommands[0];
                // Remove matches by value and finds the first equal entry, which is index 0 here,
                // so it acts like RemoveAt(0); the remaining entries shift down.
                crushCommands.Remove(command);

                CrushParticleExecute(command);
            }

            if (splashCommands.Count > 0)
            {
                var command = splashCommands[0];
                splashCommands.Remove(command);

                SplashParticleExecute(command);
            }

            yield return null;
        }
    }

    public static void SpecialAppearParticleAt(Vector3 pos)
    {
        // Plays at once, unlike crush and splash, and also plays the ruby spawn sound.
        Instance.specialAppearParticle.transform.position = pos;
        Instance.specialAppearParticle.Play();

        SoundManager.PlaySound(AudioTypes.SpecialItemRubySpawn);
    }

    public static void SpecialParticleAt(Vector3 pos)
    {
        // Like SpecialAppearParticleAt, but without a sound.
        Instance.specialParticle.transform.position = pos;
        Instance.specialParticle.Play();
    }

    public static void SplashParticleAt(Vector3 pos, Color col)
    {
        // Only queues the request; the colour is applied when CommandRoutine reaches it.
        Instance.splashCommands.Add(new ParticleCommand { Pos = pos, Color = col });
    }

    static void SplashParticleExecute(ParticleCommand command)
    {
        var pos = command.Pos;
        var col = command.Color;

        Instance.splashParticleMain.transform.position = pos;

        Instance.splashParticleMain.SetColor(col);

        // main returns a module struct whose setters write straight to the particle system, so
        // setting startColor on this copy tints the sub system.
        var sub = Instance.splashParticleSub.main;
        sub.startColor = col;
        Instance.splashParticleMain.Play();
    }

    public static void CrushParticleAt(Vector3 pos, CrushObject type)
    {
        // Queues a crush at pos. The type later decides which pooled effect, if any, appears.
        Instance.crushCommands.Add(new ParticleCommand { Pos = pos, Type = type });
    }

    /// <summary>
    /// Maps the crush type to an object pool tag and plays one pooled effect at the position. Types
    /// with no tag, including the default branch, leave particleTag null and nothing plays.
    /// </summary>
    void CrushParticleExecute(ParticleCommand command)
    {
        var type = command.Type;
        var pos = command.Pos;

        string particleTag = null;

        switch (type)
        {
            default:
                break;

            case CrushObject.Egg1:
                particleTag = "EggCrush1";
                break;
            // Egg2 and Egg3 share the EggCrush2 effect.
            case CrushObject.Egg2:
            case CrushObject.Egg3:
                particleTag = "EggCrush2";
                break;
            case CrushObject.Egg4:
                break;

            case CrushObject.Hamburger1:
                particleTag = "HamburgerCrush1";
                break;
            case CrushObject.Hamburger2:
                particleTag = "HamburgerCrush2";
                break;
            case CrushObject.Hamburger3:
                break;
            case CrushObject.Hamburger4:
                particleTag = "HamburgerCrush4";
                break;

            case CrushObject.Fruit1:
                particleTag = "FruitCrush1";
                break;
            case CrushObject.Fruit2:
                particleTag = "FruitCrush2";
                break;
            case CrushObject.Fruit3:
                particleTag = "FruitCrush3";
                break;
            case CrushObject.Fruit4:
                break;

            case CrushObject.IceCream1:
                break;
            case CrushObject.IceCream2:
                particleTag = "IceCreamCrush2";
                break;
            case CrushObject.IceCream3:
                particleTag = "IceCreamCrush3";
                break;
            case CrushObject.IceCream4:
                break;

            case CrushObject.Phone1:
                particleTag = "PhoneCrush1";
                break;
            case CrushObject.Phone2:
                particleTag = "PhoneCrush2";
                break;
            case CrushObject.Phone3:
                particleTag = "PhoneCrush3";
                break;
            case CrushObject.Phone4:
                break;

            case CrushObject.Money1:
                particleTag = "MoneyCrush1";
                break;
            case CrushObject.Money2:
                particleTag = "MoneyCrush2";
                break;
            case CrushObject.Money3:
                particleTag = "MoneyCrush3";
                break;
            case CrushObject.Money4:
                break;

            case CrushObject.ColorToy1:
                break;
            case CrushObject.ColorToy2:
                break;
            case CrushObject.ColorToy3:
                particleTag = "ColorToyCrush3";
                break;
            case CrushObject.ColorToy4:
                break;

            case CrushObject.Ball1:
                particleTag = "BallCrush1";
                break;
            case CrushObject.Ball2:
                particleTag = "BallCrush2";
                break;
            // Ball3 and Ball4 share the BallCrush3 effect.
            case CrushObject.Ball3:
            case CrushObject.Ball4:
                particleTag = "BallCrush3";
                break;

            // No Can type sets a tag, so a Can crush never shows an effect.
            case CrushObject.Can1:
                break;
            case CrushObject.Can2:
                break;
            case CrushObject.Can3:
                break;
            case CrushObject.Can4:
                break;

            case CrushObject.Clock1:
                particleTag = "ClockCrush1";
                break;
            case CrushObject.Clock2:
                particleTag = "ClockCrush2";
                break;
            case CrushObject.Clock3:
                particleTag = "ClockCrush3";
                break;
            case CrushObject.Clock4:
                break;

            case CrushObject.Patisserie1:
                particleTag = "PatisserieCrush1";
                break;
            case CrushObject.Patisserie2:
                break;
            case CrushObject.Patisserie3:
                particleTag = "PatisserieCrush3";
                break;
            case CrushObject.Patisserie4:
                particleTag = "PatisserieCrush4";
                break;

            case CrushObject.Explosive1:
                particleTag = "ExplosiveCrush1";
                break;
            case CrushObject.Explosive2:
                particleTag = "ExplosiveCrush2";
                break;
            case CrushObject.Explosive3:
                particleTag = "ExplosiveCrush3";
                break;
            case CrushObject.Explosive4:
                particleTag = "ExplosiveCrush4";
                break;

            // Juice1 and Juice2 fall through to the same JuiceCrush1 effect.
            case CrushObject.Juice1:
            case CrushObject.Juice2:
                particleTag = "JuiceCrush1";
                break;
            case CrushObject.Juice3:
                particleTag = "JuiceCrush3";
                break;
            case CrushObject.Juice4:
                particleTag = "JuiceCrush4";
                break;

            case CrushObject.Diamond1:
                particleTag = "DiamondCrush1";
                break;
            case CrushObject.Diamond2:
                break;
            case CrushObject.Diamond3:
                break;
            case CrushObject.Diamond4:
                break;

            case CrushObject.Snack1:
                particleTag = "SnackCrush1";
                break;
            case CrushObject.Snack2:
                particleTag = "SnackCrush2";
                break;
            case CrushObject.Snack3:
                particleTag = "SnackCrush3";
                break;
            case CrushObject.Snack4:
                break;

            case CrushObject.Dairy1:
                particleTag = "DairyCrush1";
                break;
            case CrushObject.Dairy2:
                particleTag = "DairyCrush2";
                break;
            case CrushObject.Dairy3:
                particleTag = "DairyCrush3";
                break;
            case CrushObject.Dairy4:
                break;

            case CrushObject.Pirate1:
                particleTag = "PirateCrush1";
                break;
            case CrushObject.Pirate2:
                particleTag = "PirateCrush2";
                break;
            case CrushObject.Pirate3:
                particleTag = "PirateCrush3";
                break;
        }

        if (!string.IsNullOrEmpty(particleTag))
        {
            var particle = ObjectPooler.Instance.GetPooledObject<ParticleSystemHandler>(particleTag);

            // A null result from the pool is skipped, so the crush simply shows no effect.
            if (particle != null)
            {
                // The pooled object is only moved and played here; nothing in this class hands it
                // back to the pool.
                particle.transform.position = pos;
                particle.Play();
            }
        }
    }
}
