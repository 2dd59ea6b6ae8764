/*
 * Holds the per-floor product, machine upgrade and booster data and answers queries over it. While
 * isABTesting is true the Final lists return the AB variants, fetched once from ABManager and
 * cached; otherwise they return the inspector lists. Awake initialises every item on every floor
 * and caches all products sorted by base price. A CurrentLevel of -1 marks a product as not
 * active. The machine getters turn upgrade power into game values, using maximum power while the
 * ManagerFrenzy booster runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

public class MarketManager : MonoSingleton<MarketManager>
{
	public List<FactoryProducts> ProductList;
	public List<FactoryMachineUpgrades> MachineUpgrades;
	public ReorderableBoosterList BoosterList;

	private List<FactoryProducts> abProductList;
	private List<FactoryMachineUpgrades> abMachineUpgrades;

	[SerializeField]
	MarketHandler marketHandler;

	List<IdleProductDetails> allProducts = new List<IdleProductDetails>();

	public List<FactoryProducts> ABProductList
	{
		get { return abProductList ?? (abProductList = MonoSingleton<ABManager>.Instance.GetProductList()); }
	}

	public List<FactoryMachineUpgrades> ABMachineUpgrades
	{
		get { return abMachineUpgrades ?? (abMachineUpgrades = MonoSingleton<ABManager>.Instance.GetMachineUpgradeList()); }
	}

	bool isABTesting = true;
	public List<FactoryProducts> FinalProductList
	{
		get
		{
			return isABTesting ? ABProductList : ProductList;
		}
	}

	public List<FactoryMachineUpgrades> FinalMachineUpgrades
	{
		get
		{
			return isABTesting ? ABMachineUpgrades : MachineUpgrades;
		}
	}

	void Awake()
	{
		foreach (FactoryMachineUpgrades floor in FinalMachineUpgrades)
		{
			foreach (IdleMachineDetails container in floor.Details)
			{
				container.Init();
			}
		}

		foreach (FactoryProducts floor in FinalProductList)
		{
			foreach (IdleProductDetails product in floor.ProductsForFactory)
			{
				product.Init();
			}
		}

		// allProducts holds the same objects, so later level changes show through in
		// GetNextProductPrice.
		allProducts = GetAllProductsInPriceAscendingOrder();
	}

	public IEnumerable<IdleProductDetails> GetActiveProductsForFloor(int floorNumber)
	{
		if (MonoSingleton<ABManager>.Instance.CustomFactoryNumber == 0)
		{
			// A non-zero custom factory number ignores floorNumber and always reads floor 0. The
			// filter runs lazily each time the result is enumerated.
			return FinalProductList.ElementAt(floorNumber).ProductsForFactory.Where(p => p.CurrentLevel != -1);
		}

		return FinalProductList.ElementAt(0).ProductsForFactory.Where(p => p.CurrentLevel != -1);
	}

	public static bool ItemActiveInCurrentFloor(IdleProduct product)
	{
		return MonoSingleton<MarketManager>.Instance.GetActiveProductsForFloor(MonoSingleton<FactoryManager>.Instance.TargetFloor).Contains(product.GetProductDetails());
	}

	public IEnumerable<IdleProductDetails> GetAllActiveProducts()
	{
		List<IdleProductDetails> activeProducts = new List<IdleProductDetails>();

		foreach (FactoryProducts factoryFloor in FinalProductList)
		{
			activeProducts.AddRange(factoryFloor.ProductsForFactory.Where(p => p.CurrentLevel != -1));
		}

		return activeProducts;
	}

	public IdleProductDetails GetBestRevenueItem()
	{
		IdleProductDetails bestProduct = null;
		double bestProductPower = 0;
		foreach (FactoryProducts floor in FinalProductList)
		{
			foreach (IdleProductDetails product in floor.ProductsForFactory)
			{
				if (product.CurrentLevel == -1)
				{
					continue;
				}

				double productPower = product.GetCurrentPower();
				// Strict comparison keeps the first of equal powers. A product with power 0 or
				// less is never picked, so the result is null when no active product has positive
				// power.
				if (bestProductPower < productPower)
				{
					bestProductPower = productPower;
					bestProduct = product;
				}
			}
		}

		return bestProduct;
	}

	public double GetTotalProductRevenue()
	{
		double totalProductPower = 0;
		foreach (FactoryProducts floor in FinalProductList)
		{
			foreach (IdleProductDetails product in floor.ProductsForFactory)
			{
				if (product.CurrentLevel == -1)
				{
					continue;
				}

				double productPower = product.GetCurrentPower();
				totalProductPower += productPower;
			}
		}
		return totalProductPower;
	}

	public List<IdleProductDetails> GetAllProductsInPriceAscendingOrder()
	{
		List<IdleProductDetails> tempList = new List<IdleProductDetails>();
		foreach (FactoryProducts floor in FinalProductList)
		{
			foreach (IdleProductDetails product in floor.ProductsForFactory)
			{
				tempList.Add(product);
			}
		}

		return tempList.OrderBy(o=>o.Setup.PriceBaseValue).ToList();
	}

	public double GetNextProductPrice()
	{
		double price =  0;
		// The cheapest product not yet active is next. When all are active the most expensive one
		// is priced instead, and an empty list gives 0.
		IdleProductDetails product = allProducts.FirstOrDefault(p => p.CurrentLevel == -1);

		if(product == null)
		{
			product = allProducts.LastOrDefault();
		}

		if(product != null)
		{
			price = product.GetCurrentPrice();
		}

		return price;
	}

	public IdleMachineDetails GetMachineUpgradeWithType(MachineUpgradeTypes type, int floorNumber)
	{
		// Returns null when the floor lacks that type, which the getters below dereference, so
		// each floor needs every type they ask for.
		return FinalMachineUpgrades.ElementAt(floorNumber).Details.FirstOrDefault(p => p.Setup.Type == type);
	}
	
	public IdleBoosterDetails GetBoosterWithType(BoosterType type)
	{
		return BoosterList.List.FirstOrDefault(p=> p.Setup.Type == type);
	}

	public float GetMachineSize(int floorNumber)
	{
		// Power is a percentage: a power of 150 gives 1.5.
		return (float)GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, floorNumber).GetCurrentPower() / 100;
	}

	public float GetMachineSpeed(int floorNumber)
	{
		if (IsBoosterActive(BoosterType.ManagerFrenzy))
		{
			// ManagerFrenzy lifts the value to the upgrade's maximum power, whatever its level.
			return (float)GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, floorNumber).GetMaxPower() / 100;

		}
		return (float)GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, floorNumber).GetCurrentPower() / 100;
	}

	public float GetLineSpeed(int floorNumber)
	{
		if (IsBoosterActive(BoosterType.ManagerFrenzy))
		{
			return (float)GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, floorNumber).GetMaxPower() / 100;

		}
		return (float)GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, floorNumber).GetCurrentPower() / 100;
	}

	public int GetProductionInterval(int floorNumber)
	{

		if (IsBoosterActive(BoosterType.ManagerFrenzy))
		{
            // 13000 divided by production power, floored: power 130 gives 100 and power 300 gives
            // 43.
            return (int)System.Math.Floor(13000 / GetMachineUpgradeWithType(MachineUpgradeTypes.Production, floorNumber).GetMaxPower());

        }
        return (int)System.Math.Floor(13000 / GetMachineUpgradeWithType(MachineUpgradeTypes.Production, floorNumber).GetCurrentPower());
	}

	public bool IsBoosterActive(BoosterType type)
	{
		// The booster list must contain the type, since a missing one leaves null here.
		return GetBoosterWithType(type).IsActive;
	}
	
	public void UpdateMarketUI()
	{
		marketHandler.UpdateUI();
	}

	public bool CanAffordMachineUpgrade(MachineUpgradeTypes type, int floor)
	{
		IdleMachineDetails machine = GetMachineUpgradeWithType(type, floor);
		if(machine.IsCompleted())
		{
			return false;
		}

		// A completed upgrade is never affordable. Otherwise a price equal to the currency, say
		// 100 each, counts as affordable.
		return machine.GetCurrentPrice() <= IDUserDataManager.Instance.Currency ? true : false;
	}
}
