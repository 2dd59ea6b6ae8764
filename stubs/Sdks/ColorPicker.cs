// Stand-in for the colour picker widget (a third-party HSV picker): a current colour, reported when it changes.
using UnityEngine;
using UnityEngine.Events;

public class ColorPicker : MonoBehaviour
{
    public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

    private Color currentColor = Color.white;

    /// <summary>Setting a different colour raises onValueChanged with it.</summary>
    public Color CurrentColor
    {
        get => currentColor;
        set
        {
            if (currentColor.Equals(value))
            {
                return;
            }

            currentColor = value;
            onValueChanged.Invoke(value);
        }
    }
}
