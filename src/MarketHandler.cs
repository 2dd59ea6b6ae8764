/*
 * Runs the product market panel. It keeps one pooled button per product of the current floor, or
 * of floor 0 when a custom factory number is set, and charges the player's currency for upgrading
 * or buying a product. Floor changes reuse, extend or blank the button list to match the new
 * product list, staggering each button's animation. The currency subscription lives only while the
 * panel is enabled. While hidden, UpdateUI only turns a notification icon on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Haptic;
using UnityEngine;

public class MarketHandler : RGMonoBehaviour
{
	[SerializeField]
	private Transform contentTransform;
	[SerializeField]
	private ProductItem productItemTemplate;
	private List<ProductItem> productButtons;
	[SerializeField]
	private NotificationIcon notificationIcon;
	[SerializeField]
	FloorMarketHandler floorMarket;

	void Start()
	{
		floorMarket.OnFloorChange += OnFloorChange;

		productButtons = new List<ProductItem>();

		List<IdleProductDetails> productList;

		// A non-zero custom factory number pins the product list to floor 0, whatever the target
		// floor.
		if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
		{
			productList = MonoSingleton<MarketManager>.Instance.FinalProductList.ElementAt(0).ProductsForFactory;
		}
		else
		{
			productList = MonoSingleton<MarketManager>.Instance.FinalProductList.ElementAt(MonoSingleton<FactoryManager>.Instance.TargetFloor).ProductsForFactory;
		}

		foreach (IdleProductDetails product in productList)
		{
			var productObject = AddButton(product);
			productObject.Init(product);
		}
	}

	private ProductItem AddButton(IdleProductDetails productDetails)
	{
		ProductItem productObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<ProductItem>();
		productObject.transform.SetParent(contentTransform, false);
		// Both callbacks route back here, so buttons added later by floor changes are charged the
		// same way.
		productObject.OnUpgrade += ProductOnUpgrade;
		productObject.OnPurchase += ProductOnPurchase;

		productButtons.Add(productObject);
		return productObject;
	}

	private void RemoveButton(ProductItem productObject)
	{
		productButtons.Remove(productObject);
	}

	void OnFloorChange()
	{
		OnFloorChange(false);
		UpdateUI();
	}


	void OnFloorChange(bool isInstant)
	{
		if (productButtons == null)
		{
			return;
		}
        
        // Nothing is rebuilt while the active factory is locked, so buttons keep their previous
        // products.
        if (!MonoSingleton<FactoryManager>.Instance.ActiveFactory.IsFactoryUnlocked)
        {
            return;
        }
		
        float startFrom = 0;
		float interval = 0.1f;

		// Animation is skipped when asked, when this panel is hidden, or, below, when the floor
		// panel is not up.
		isInstant = isInstant || !gameObject.activeInHierarchy;

		List<IdleProductDetails> productList;

		if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
		{
			productList = MonoSingleton<MarketManager>.Instance.FinalProductList.ElementAt(0).ProductsForFactory;
		}
		else
		{
			productList = MonoSingleton<MarketManager>.Instance.FinalProductList.ElementAt(MonoSingleton<FactoryManager>.Instance.TargetFloor).ProductsForFactory;
		}

		List<ProductItem> unusedButtons = new List<ProductItem>();

		// Walks the longer of the two lists. With 3 products and 5 buttons, buttons 3 and 4 get a
		// null product and are collected as unused. With 5 products and 3 buttons, two new buttons
		// are added and shown. Each index starts 0.1 later than the one before.
		for (int i = 0; i< Mathf.Max(productList.Count,productButtons.Count); i++)
		{
			IdleProductDetails container = i < productList.Count ? productList[i] : null;
			ProductItem productObject = null;

			if (i < productButtons.Count)
			{
				productObject = productButtons[i];
				if (productObject.IsActive)
				{
					productObject.ReInit(startFrom, isInstant || !floorMarket.IsPanelUp, container);
				}
				else
				{
					productObject.Appear(startFrom, isInstant || !floorMarket.IsPanelUp, container);
				}
			}
			else
			{
				// New buttons skip Init and receive their product only through Appear.
				productObject = AddButton(container);

				productObject.Appear(startFrom, isInstant || !floorMarket.IsPanelUp, container);
			}

			if (container == null)
			{
				unusedButtons.Add(productObject);
			}

			startFrom += interval;
		}

		for (int i = 0; i < unusedButtons.Count; i++)
		{
		}
	}



	void OnCurrencyUpdate(double arg0)
    {
		UpdateUI();
    }
	
	void OnEnable()
	{
		// On the first enable Start has not run yet, so productButtons is null and both calls
		// return at once.
		OnFloorChange(true);
		UpdateUI();

		IDUserDataManager.Instance.OnCurrencyUpdate += OnCurrencyUpdate;
	}

	void OnDisable()
	{
		UpdateUI();

		if (IDUserDataManager.Instance != null)
		{
			IDUserDataManager.Instance.OnCurrencyUpdate -= OnCurrencyUpdate;
		}
	}
	

	void ProductOnUpgrade(MarketItem sender)
	{
		RubyHapticManager.Haptic(HapticTypes.Selection);

		ProductItem item = sender as ProductItem;
		double price = item.Details.GetCurrentPrice();
		if (price > IDUserDataManager.Instance.Currency)
		{
			return;
		}
        
		item.Details.IncreaseLevel();
		IDUserDataManager.Instance.Currency -= price;
		IDUserDataManager.Instance.VisibleCurrency -= price;
	}
		
	void ProductOnPurchase(MarketItem sender)
	{
		RubyHapticManager.Haptic(HapticTypes.Selection);

		ProductItem item = sender as ProductItem;
		double price = item.Details.GetCurrentPrice();
		if (price > IDUserDataManager.Instance.Currency)
		{
			return;
		}
        
		// Buying resets the level instead of raising it. It then adds the product to the active
		// factory and reports how many products are active across all floors.
		item.Details.ResetLevel();
		IDUserDataManager.Instance.Currency -= price;
		IDUserDataManager.Instance.VisibleCurrency -= price;
        
        MonoSingleton<FactoryManager>.Instance.ActiveFactory.InsertNewProduct(item.Details);

		
		int productCount = MonoSingleton<MarketManager>.Instance.GetAllActiveProducts().Count();
		MonoSingleton<EventManager>.Instance.ReportEvent("ActiveProducts", productCount);
	}
	
	
	public void UpdateUI()
	{
		if (productButtons == null)
		{
			return;
		}

		if (!gameObject.activeInHierarchy)
		{
			ProductItem controller = productButtons.FirstOrDefault(o =>
			{
				ProductMarketState state = ProductMarketState.None;

				try
				{
					// A failing state check is logged and leaves the state at None, which still
					// counts as something to notify.
					state = o.DetermineState();
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
				}

				return state == ProductMarketState.None || state == ProductMarketState.Unlocked;
			});
			if (controller == null)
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

		foreach (ProductItem productButton in productButtons)
		{
			productButton.UpdateUI();
		}
	}
}
