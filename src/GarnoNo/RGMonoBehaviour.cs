/*
 * Each property looks its component up with GetComponent on first use, keeps it in the matching
 * private field and returns that reference on later calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    /// <summary>
    /// MonoBehaviour with lazily cached accessors for the components scripts use most.
    /// </summary>
    public class RGMonoBehaviour : MonoBehaviour
    {
        private Image cachedImage;
        private RectTransform cachedRectTransform;
        private Animator cachedAnimator;
        private SpriteRenderer cachedSpriteRenderer;
        private Rigidbody2D cachedRigidbody2d;

        /// <summary>
        /// The check uses Unity's overloaded != null, so a destroyed component is looked up again;
        /// when the object has no such component the field stays null and each access repeats
        /// GetComponent.
        /// </summary>
        public Image image => cachedImage != null ? cachedImage : cachedImage = GetComponent<Image>();

        public RectTransform rectTransform =>
            cachedRectTransform != null ? cachedRectTransform : cachedRectTransform = GetComponent<RectTransform>();

        public Animator animator => cachedAnimator != null ? cachedAnimator : cachedAnimator = GetComponent<Animator>();

        public SpriteRenderer spriteRenderer =>
            cachedSpriteRenderer != null ? cachedSpriteRenderer : cachedSpriteRenderer = GetComponent<SpriteRenderer>();

        public Rigidbody2D rigidbody2d =>
            cachedRigidbody2d != null ? cachedRigidbody2d : cachedRigidbody2d = GetComponent<Rigidbody2D>();
    }
}
