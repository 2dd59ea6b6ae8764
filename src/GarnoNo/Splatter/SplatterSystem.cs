/*
 * Creates a new sprite object for each splat under the given parent, with a random rotation and
 * sprite. It keeps the splats in a first-in first-out queue so the oldest are destroyed once the
 * cap is passed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo.Splatter
{
    /// <summary>
    /// Leaves coloured splat decals where products are crushed. Only the newest maxSplatters are kept;
    /// older ones are removed.
    /// </summary>
    public class SplatterSystem : MonoSingleton<SplatterSystem>
    {
        [SerializeField] private Sprite[] splatterSprites;
        [SerializeField] private int maxSplatters = 30;

        private readonly Queue<GameObject> splatters = new Queue<GameObject>();

        public void LeaveSplatter(Vector3 position, Color color, Transform parent)
        {
            GameObject splatter = new GameObject("Splatter");
            splatter.transform.SetParent(parent, false);
            // The splat is parented first without keeping its world position, then placed in world
            // space, so it sits exactly at position whatever the parent's transform.
            splatter.transform.position = position;
            splatter.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

            SpriteRenderer spriteRenderer = splatter.AddComponent<SpriteRenderer>();
            if (splatterSprites != null && splatterSprites.Length > 0)
            {
                spriteRenderer.sprite = splatterSprites[Random.Range(0, splatterSprites.Length)];
            }
            spriteRenderer.color = color;

            splatters.Enqueue(splatter);
            // With maxSplatters 30 the 31st splat removes the first; with 0 or less the new splat
            // is destroyed at once.
            while (splatters.Count > maxSplatters)
            {
                GameObject oldest = splatters.Dequeue();
                if (oldest != null)
                {
                    Destroy(oldest);
                }
            }
        }
    }
}
