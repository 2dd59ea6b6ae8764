/*
 * Spins the icon about its z axis at 180 degrees per second of TimeManager time.
 */
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class PopupLoading : PopupBase
{
	[SerializeField] private Image icon = default;

	private void Start()
	{

	}

	private void Update()
	{
		icon.transform.Rotate(0, 0, 180 * TimeManager.DeltaTime);
	}
}
