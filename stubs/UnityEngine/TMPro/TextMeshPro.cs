// Stand-in for TextMesh Pro (namespace TMPro): text components that keep their text, colour and font size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text in the world (a mesh renderer in Unity).</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
