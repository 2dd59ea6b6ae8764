/*
 * A market tab button that reports taps to a listener and shows or hides its content panel on
 * select or deselect. It disables itself while it is the active tab, so it cannot be tapped again.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class MarketTabItem : RGMonoBehaviour
{
    [SerializeField]
    private GameObject content;

    private Button _button;
    protected Button button
    {
        // The Button component is looked up on first use and cached.
        get { return _button ?? (_button = GetComponent<Button>()); }
    }

    public UnityEngine.Events.UnityAction<MarketTabItem> OnTabSelected;

    public bool IsActiveTab { get; set; }

    public int Index { get; set; }

    public void OnButtonTap()
    {
        if (OnTabSelected != null)
        {
            // The listener is told first, then the tab sound plays.
            OnTabSelected.Invoke(this);
        }

        SoundManager.PlaySound(AudioTypes.TabSelect, 3f);
    }

    public void Select()
    {
        if (content)
        {
            content.SetActive(true);
        }

        IsActiveTab = true;
        button.interactable = false;
    }

    public void Deselect()
    {
        if (content)
        {
            content.SetActive(false);
        }

        IsActiveTab = false;
        button.interactable = true;
    }
}
