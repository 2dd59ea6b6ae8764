// Stand-in for Unity's Sprite, Material, Renderer, SpriteRenderer and TrailRenderer: blank placeholders that keep
// their settings; a SpriteRenderer's bounds follow its transform.
namespace UnityEngine
{
    /// <summary>A blank sprite asset: 100 x 100 pixels at 100 pixels per unit (one unit square) unless its rect is set.</summary>
    public class Sprite : Object
    {
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);

        public Rect rect
        {
            get => m_Rect;
            set => m_Rect = value;
        }

        public float pixelsPerUnit => 100f;
    }

    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingOrder;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material material
        {
            get => m_Material;
            set => m_Material = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        /// <summary>World box; a bare renderer is a point at its position.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>The drawn size in local units: as set, else the sprite's size, else one unit square.</summary>
        public Vector2 size
        {
            get
            {
                if (m_Size != Vector2.zero)
                {
                    return m_Size;
                }

                return m_Sprite != null ? m_Sprite.rect.size / m_Sprite.pixelsPerUnit : Vector2.one;
            }
            set => m_Size = value;
        }

        /// <summary>World box centred on the transform, size times the world scale (rotation ignored).</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private bool m_Emitting = true;

        public bool emitting
        {
            get => m_Emitting;
            set => m_Emitting = value;
        }

        /// <summary>Drops the trail drawn so far; the stand-in draws none, so there is nothing to drop.</summary>
        public void Clear()
        {
        }
    }
}
