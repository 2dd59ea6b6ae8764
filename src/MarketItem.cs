/*
 * Base for pooled market buttons. It carries upgrade and purchase callbacks for the owning market,
 * drops them on pool cleanup, and offers a short background flash.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public abstract class MarketItem : PoolableObject
{
	[SerializeField]
	private Image flashImage;
	
	public UnityEngine.Events.UnityAction<MarketItem> OnUpgrade;
	public UnityEngine.Events.UnityAction<MarketItem> OnPurchase;

	public int Index { get; set; }

	public abstract void UpdateUI();
	public abstract void UpdateState();

	public override void CleanUp()
	{
		OnUpgrade = null;
		OnPurchase = null;
	}

	protected void FlashBackground() 
	{
		iTween.Stop(flashImage.gameObject);
		// Alpha jumps to 0.3, which the tween then reads as its start. It fades linearly to 0 over
		// 0.15, calling OnFlashUpdate by name on each step.
		OnFlashUpdate(0.3f);
		iTween.ValueTo(flashImage.gameObject, iTween.Hash("from", flashImage.color.a, "to", 0.0f, "time", 0.15f, "easetype", iTween.EaseType.linear, "onupdate", "OnFlashUpdate", "onupdatetarget", gameObject));
	}

	private void OnFlashUpdate(float alpha)
	{
		flashImage.color = flashImage.color.ChangeAlpha(alpha);
	}
}
