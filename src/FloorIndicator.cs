/*
 * Shows one floor number on a pooled indicator, reports taps to OnFloorTap as a zero-based index,
 * and can pulse its scale with a named iTween loop.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Controls the floor indicator (up-right side of the screen) where player can switch between Floors
/// </summary>
public class FloorIndicator : PoolableObject, IPointerClickHandler
{
    public UnityAction<int> OnFloorTap;

    [SerializeField] private TextMeshProUGUI floorText = default;

    private int floorNumber = 0;

    public void Init(int floorNo)
    {
        floorNumber = floorNo;

        floorText.text = string.Format("{0}", floorNumber);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(OnFloorTap != null)
        {
            // The floor is shown one-based, but listeners get a zero-based index, so tapping floor
            // 1 reports 0.
            OnFloorTap.Invoke(floorNumber - 1);
        }

        SoundManager.PlaySound(AudioTypes.TabSelect, 3);
    }

    public void ChangeAnimState(int state)
    {
        // Stops any pulse started by ScaleUpDown, found by its tween name, before the animator
        // changes state.
        iTween.StopByName(gameObject, "ScaleUpDown");
        animator.SetInteger("State", state);
    }

    public void ScaleUpDown()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("name", "ScaleUpDown", "x", 1.1f, "y", 1.1f,
        "time", 0.2f, "looptype", iTween.LoopType.pingPong));
    }

    public override void Init() { }
    public override void CleanUp() { }
}
