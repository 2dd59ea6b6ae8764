/*
 * Runs the machine upgrade panel. At startup it places one pooled button per machine upgrade of
 * the target floor under the content transform, then hides itself. Floor changes rebind the same
 * buttons to the new floor's upgrades with staggered timing, and currency changes refresh them.
 * Upgrade requests from buttons are charged here against the player's currency and reported to the
 * game manager.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

public class MachineUpgradeMarket : RGMonoBehaviour
{
	[SerializeField]
	private Transform contentTransform;
	[SerializeField]
	private MachineUpgradeItem marketItemTemplate;
	public List<MachineUpgradeItem> machineUpgradeButtons;
	[SerializeField]
	private NotificationIcon notificationIcon;
	[SerializeField]
	FloorMarketHandler floorMarket;
	
	void OnEnable()
	{
		UpdateUI();
	}

	void OnDisable()
	{
		UpdateUI();
	}

	void Start ()
	{
		floorMarket.OnFloorChange += OnFloorChange;

		machineUpgradeButtons = new List<MachineUpgradeItem>();
		List<IdleMachineDetails> upgradeList = MonoSingleton<MarketManager>.Instance.FinalMachineUpgrades.ElementAt(MonoSingleton<FactoryManager>.Instance.TargetFloor).Details;

		for (int i = 0; i < upgradeList.Count; i++)
		{
			IdleMachineDetails container = upgradeList.ElementAt(i);
			container.Index = i;
			MachineUpgradeItem item = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<MachineUpgradeItem>();
			item.transform.SetParent(contentTransform, false);

			item.OnUpgrade += ProductOnUpgrade;
			item.Init(container);

			machineUpgradeButtons.Add(item);
		}

		IDUserDataManager.Instance.OnCurrencyUpdate += OnCurrencyUpdate;

		// Deactivating here triggers OnDisable, so UpdateUI runs once with the buttons built and
		// sets the notification icon.
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if(IDUserDataManager.Instance == null)
		{
			return;
		}

		IDUserDataManager.Instance.OnCurrencyUpdate -= OnCurrencyUpdate;
	}

	void OnFloorChange()
	{
		float startFrom = 0;
		float interval = 0.1f;

		List<IdleMachineDetails> upgradeList = MonoSingleton<MarketManager>.Instance.FinalMachineUpgrades.ElementAt(MonoSingleton<FactoryManager>.Instance.TargetFloor).Details;
		int index = 0;

		// Each button takes the upgrade at its own position, so the new floor needs at least as
		// many upgrades as there are buttons. Start delays run 0, 0.1, 0.2 and so on.
		foreach (var item in machineUpgradeButtons)
		{
			IdleMachineDetails container = upgradeList[index++];
			item.ReInit(startFrom, container);
			startFrom += interval;
		}

		UpdateUI();
	}

	void OnCurrencyUpdate(double arg0)
	{
		UpdateUI();
	}

	void ProductOnUpgrade(MarketItem sender)
	{
		RubyHapticManager.Haptic(HapticTypes.Selection);

		MachineUpgradeItem item = sender as MachineUpgradeItem;
		double price = item.Details.GetCurrentPrice();
		// An unaffordable upgrade is ignored: with price 50 and currency 40 nothing changes.
		// Otherwise both the real and the displayed currency are charged.
		if (price > IDUserDataManager.Instance.Currency)
		{
			return;
		}

		item.Details.IncreaseLevel();
		IDUserDataManager.Instance.Currency -= price;
		IDUserDataManager.Instance.VisibleCurrency -= price;
		
		MonoSingleton<GameManager>.Instance.MachineUpgrades(item.Details.Setup.Type);
	}

	void UpdateUI()
	{
		if(machineUpgradeButtons == null)
		{
			return;
		}

		if (!gameObject.activeInHierarchy)
		{
			MachineUpgradeItem availableButton = machineUpgradeButtons.FirstOrDefault(o => o != null && o.DetermineState() == MachineUpgradeState.Available);
			if (availableButton == null)
			{
				notificationIcon.Deactivate();
			}
			else
			{
				notificationIcon.Activate();
			}

			return;
		}

		notificationIcon.Deactivate();

		foreach (MachineUpgradeItem machineUpgradeMarketButton in machineUpgradeButtons)
		{
			if (machineUpgradeMarketButton == null)
			{
				continue;
			}

			machineUpgradeMarketButton.UpdateUI();
		}
    }

	public void HighlightButton(int type)
	{
		// Matches on the enum's integer value. Only the first matching button stands out, and none
		// does when no type matches.
		MachineUpgradeItem machineUpgradeMarketButton = machineUpgradeButtons.FirstOrDefault(o => (int)o.Details.Setup.Type == type);
		if (machineUpgradeMarketButton != null)
		{
			machineUpgradeMarketButton.StandOut();
		}
	}
}
