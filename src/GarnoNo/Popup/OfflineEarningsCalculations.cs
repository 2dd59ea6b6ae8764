/*
 * Handles offline earnings: it configures the offline-earnings handler, adds booster bonus time,
 * pays out collected rubies and schedules return notifications. On pause it saves a timestamp and
 * schedules three notifications that each quote an estimated reward. On resume or on
 * HandleOfflineEarnings the handler shows its popup, and its calculation callback sends the
 * offline seconds through OfflineEarningsCalculationModifyFormula. That formula scales the seconds
 * by two multipliers and adds booster seconds, which CalculateBoosterBonusSeconds works out
 * against the saved timestamp. Every ruby estimate multiplies seconds by CalculateRubiesPerSecond,
 * which sums production over factory floors.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Popup
{
	public enum PopupBackgroundType
	{
		None = 0,
		WithBlur = 1,
		WithDarkBG = 2
	}
}

public class OfflineEarningsCalculations: GarnoNo.RGMonoBehaviour
{
	/// <summary>
	/// Listeners get the booster's bonus in rubies, or -1 when no offline booster applied to the
	/// last calculation.
	/// </summary>
	public UnityEngine.Events.UnityAction<double> OnOfflineBoosterCalculation;

	[UnityEngine.SerializeField]
	private GarnoNo.OfflineEarningsHandler offlineEarnings;

	[UnityEngine.SerializeField]
	private GarnoNo.RubyFlowHandler rubyFlow;

	[UnityEngine.SerializeField]
	private UnityEngine.Camera rubyFlowCamera;

	private const int MaxOfflineEarningsSeconds = 21600;

	/// <summary>
	/// Makes sure the handler is configured and its callbacks are attached only on the first
	/// HandleOfflineEarnings call; later calls just show the popup.
	/// </summary>
	private bool isOfflineEarningsInitialized;

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Stays 0 unless the offline booster is still running at pause time, in which case its
			// TimeAdd is included in the notification estimate.
			double boosterSeconds = 0;
			IdleBoosterDetails boosterDetails = GarnoNo.MonoSingleton<MarketManager>.Instance.GetBoosterWithType(BoosterType.OfflineBoost);
			// The booster counts only if it is still running now.
			if (boosterDetails.EndTimestamp.Subtract(DateTime.UtcNow).TotalSeconds > 0)
			{
				boosterSeconds += boosterDetails.Setup.TimeAdd;
			}
			// Saving the timestamp at pause lets the resume branch measure how long the app was
			// away.
			this.offlineEarnings.SetTimestamp();
			// Notifications are scheduled 86400 * (2i + 1) seconds ahead, so i = 0, 1, 2 gives
			// one, three and five days.
			for (int i = 0; i < 3; i++)
			{
				NotificationContext context = GarnoNo.RubyExtensionMethods.GetRandom<NotificationContext>(GarnoNo.MonoSingleton<GameManager>.Instance.NotificationSettings.Contexts);
				// The estimate assumes the maximum offline window plus any booster time, both
				// scaled by the final and AB multipliers, so it does not depend on the actual
				// absence.
				double valueInSeconds = this.CalculateBoosterBonusSecondsModify(boosterSeconds) + GarnoNo.MonoSingleton<ABManager>.Instance.OfflineEarningsMaxSeconds * GarnoNo.MonoSingleton<GameManager>.Instance.Settings.OfflineEarningsFinalMultiplier * GarnoNo.MonoSingleton<ABManager>.Instance.OfflineEarningsMultiplier;
				double rubies = valueInSeconds * this.CalculateRubiesPerSecond();
				string content = string.Format("{0} {1} {2}. {3}", context.FirstPart, context.SecondPart, GarnoNo.RubyExtensionMethods.AbbrivateNum(rubies), context.ThirdPart);
				GarnoNo.NotificationManager.ScheduleNotification(content, DateTime.UtcNow.AddSeconds(86400 * (2 * i + 1)));
			}
		}
		else
		{
			// Production per second is refreshed before the popup is shown, so the offline amount
			// reflects the current upgrades.
			this.offlineEarnings.SetRubiesPerSecond(this.CalculateRubiesPerSecond()).ShowOfflineEarnings(false, false);
			GarnoNo.NotificationManager.ClearAllNotifications();
			// The timestamp is reset only after the popup has been shown, so the next absence is
			// measured from this point.
			this.offlineEarnings.SetTimestamp();
		}
	}

	public void HandleOfflineEarnings()
	{
		// Attaching the callbacks in every call would register them again, so this block runs
		// once.
		if (!this.isOfflineEarningsInitialized)
		{
			this.rubyFlow.AddOnRubyReach(new UnityEngine.Events.UnityAction<double>(this.OnRubyFlowReach)).SetReferenceCamera(this.rubyFlowCamera);
			// The handler caps offline time at the AB maximum and shows no panel for absences
			// under 180 seconds; the short-term override always returns false.
			offlineEarnings.SetRubiesPerSecond(this.CalculateRubiesPerSecond())
				.SetMaximumSecondsAllowed(GarnoNo.MonoSingleton<ABManager>.Instance.OfflineEarningsMaxSeconds)
				.SetMinimumSecondsToShowPanel(180)
				.AddOnCalculationFinish(new UnityEngine.Events.UnityAction<double>(this.OnOfflineEarningsCalculationFinish))
				.AddOnCollectButtonPress(new UnityEngine.Events.UnityAction<double>(this.OnOfflineEarningsCollectButtonPress))
				.AddOnCollectDoubleButtonPress(new UnityEngine.Events.UnityAction<GarnoNo.Popup.PopupBase>(this.OnOfflineEarningsCollectDoubleButtonPress))
				.AddOnShortTermEarnings(new UnityEngine.Events.UnityAction<double>(this.OnOfflineEarningsShortTermEarnings))
				.AddShortTermOverride(new GarnoNo.OfflineEarningsHandler.UnityAction(() => { return false; }))
				.AddCalculationModify(new GarnoNo.OfflineEarningsHandler.UnityAction_double(this.OfflineEarningsCalculationModify));
				
			this.isOfflineEarningsInitialized = true;
		}
		this.offlineEarnings.ShowOfflineEarnings(true, false);
		this.offlineEarnings.SetTimestamp();
	}

	private double OfflineEarningsCalculationModify(double value)
	{
		value = OfflineEarningsCalculationModifyFormula(value);
		return value;
	}

	public double OfflineEarningsCalculationModifyFormula(double value)
	{
		// The logoff time has to be read before SetTimestamp overwrites it.
		DateTime timestamp = this.offlineEarnings.Timestamp;
		this.offlineEarnings.SetTimestamp();
		double boosterBonusSeconds = this.CalculateBoosterBonusSeconds(value, timestamp);
		// Example: with 3600 offline seconds and multipliers whose product is 2, the base is 7200;
		// a booster that ended 1800 s after logoff adds 1800 × 2 = 3600, giving 10800 seconds.
		double result = value * GarnoNo.MonoSingleton<GameManager>.Instance.Settings.OfflineEarningsFinalMultiplier * GarnoNo.MonoSingleton<ABManager>.Instance.OfflineEarningsMultiplier + boosterBonusSeconds;
		return result;
	}

	public double CalculateBoosterBonusSeconds(double seconds, DateTime logOffTime)
	{
		double bonusSeconds = 0;
		bool isBonusActive = false;
		IdleBoosterDetails boosterDetails = GarnoNo.MonoSingleton<MarketManager>.Instance.GetBoosterWithType(BoosterType.OfflineBoost);
		DateTime endTimestamp = boosterDetails.EndTimestamp;
		// A positive span means the booster was still active when the player left; otherwise no
		// bonus is given and 0 is returned.
		TimeSpan timeSpan = endTimestamp.Subtract(logOffTime);
		if (timeSpan.TotalSeconds > 0)
		{
			// The stored timestamp was refreshed just before this call, so this checks whether the
			// booster is still running now. If it is, the whole offline span earns the bonus; if
			// not, only the seconds until it expired do, at most the offline seconds.
			if (endTimestamp.Subtract(this.offlineEarnings.Timestamp).TotalSeconds > 0)
			{
				bonusSeconds = seconds;
			}
			else
			{
				bonusSeconds = Math.Min(timeSpan.TotalSeconds, seconds);
			}
			// Bonus seconds get the same two multipliers as the base seconds, so both parts scale
			// together.
			bonusSeconds = this.CalculateBoosterBonusSecondsModify(bonusSeconds);
			isBonusActive = true;
		}
		// Listeners are notified even when there is no bonus, and they get -1 in that case.
		this.CalculateOfflineBonusEarnings(bonusSeconds, isBonusActive);
		return bonusSeconds;
	}

	private double CalculateBoosterBonusSecondsModify(double value)
	{
		return value * GarnoNo.MonoSingleton<GameManager>.Instance.Settings.OfflineEarningsFinalMultiplier * GarnoNo.MonoSingleton<ABManager>.Instance.OfflineEarningsMultiplier;
	}

	private void CalculateOfflineBonusEarnings(double value, bool isBonusActive)
	{
		// The sentinel -1 tells apart "no booster" from a booster that produced zero rubies.
		double bonusRubyEarning = (!isBonusActive) ? (-1.0) : (value * this.CalculateRubiesPerSecond());
		if(OnOfflineBoosterCalculation != null){
			OnOfflineBoosterCalculation(bonusRubyEarning);
		}
	}

	private void OnOfflineEarningsShortTermEarnings(double val)
	{
		// Short-term earnings update both the real and the instantly visible currency, so no flow
		// animation is needed.
		IDUserDataManager.Instance.Currency += val;
		IDUserDataManager.Instance.VisibleCurrencyInstant += val;
	}

	public void OnOfflineEarningsCollectButtonPress(double val)
	{
		// The real currency is credited at once; the visible counter only catches up as the flow
		// animation reaches its target in OnRubyFlowReach.
		GarnoNo.MonoSingleton<GameManager>.Instance.AddRealCurrency(val);
		this.rubyFlow.SpawnRubyFlowTwoStep(val, 10, 50u, this.offlineEarnings.GetRubyTransform(), GarnoNo.MonoSingleton<GameManager>.Instance.GetMainBuckTransform());
	}

	private void OnOfflineEarningsCollectDoubleButtonPress(GarnoNo.Popup.PopupBase popupBase)
	{
		// Only the rewarded video is started here; nothing is credited in this method.
		GarnoNo.MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
	}

	public void OnOfflineEarningsCalculationFinish(double val)
	{
	}

	private void OnRubyFlowReach(double value)
	{
		// Each arriving part of the flow raises the displayed currency by its share of the
		// collected amount.
		IDUserDataManager.Instance.VisibleCurrency += value;
	}

	private double CalculateRubiesPerSecond()
	{
		double rubiesPerSecond = 0;
		IdleMachineDetails machineSize = null;
		IdleMachineDetails machineSpeed = null;
		IdleMachineDetails lineSpeed = null;
		IdleMachineDetails productionLevel = null;
		// A non-zero CustomFactoryNumber limits the calculation to one floor, numbered from 1; 0
		// sums over every floor.
		if (GarnoNo.MonoSingleton<ABManager>.Instance.CustomFactoryNumber != 0)
		{
			int floor = GarnoNo.MonoSingleton<ABManager>.Instance.CustomFactoryNumber - 1;
			double averagePower = 0.0;
			int productCount = 0;
			foreach (IdleProductDetails item in GarnoNo.MonoSingleton<MarketManager>.Instance.GetActiveProductsForFloor(0))
			{
				averagePower += item.GetCurrentPower();
				productCount++;
			}
			// A floor with no active products keeps an average power of 0 and so adds nothing,
			// with no division by zero.
			if (productCount > 0)
			{
				averagePower /= productCount;
			}
			machineSize = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, floor);
			machineSpeed = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, floor);
			lineSpeed = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, floor);
			productionLevel = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.Production, floor);
			float machineSizeMultiplier = 1.0f + machineSize.CurrentLevel * 0.1f;
			// Speed is limited by the lowest of the three upgrade levels. Example: average power
			// 100, size level 5 gives 1.5 and levels 4, 2 and 3 give 1 + 2 × 0.23 = 1.46, so about
			// 219 rubies per second.
			float machineSpeedMultiplier = 1.0f + Mathf.Min(machineSpeed.CurrentLevel, lineSpeed.CurrentLevel, productionLevel.CurrentLevel) * 0.23f;
			rubiesPerSecond += averagePower * machineSizeMultiplier * machineSpeedMultiplier;
		}
		else
		{
			// Each floor adds its own average product power times its own upgrade multipliers to
			// the total.
			for (int i = 0; i < GarnoNo.MonoSingleton<FactoryManager>.Instance.NumberOfFloors; i++)
			{
				double averagePower = 0.0;
				int productCount = 0;
				foreach (IdleProductDetails item in GarnoNo.MonoSingleton<MarketManager>.Instance.GetActiveProductsForFloor(i))
				{
					averagePower += item.GetCurrentPower();
					productCount++;
				}
				if (productCount > 0)
				{
					averagePower /= productCount;
				}
				machineSize = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, i);
				machineSpeed = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, i);
				lineSpeed = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, i);
				productionLevel = GarnoNo.MonoSingleton<MarketManager>.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.Production, i);
				float machineSizeMultiplier = 1.0f + machineSize.CurrentLevel * 0.1f;
				float machineSpeedMultiplier = 1.0f + Mathf.Min(machineSpeed.CurrentLevel, lineSpeed.CurrentLevel, productionLevel.CurrentLevel) * 0.23f;
				rubiesPerSecond += averagePower * machineSizeMultiplier * machineSpeedMultiplier;
			}
		}
		return rubiesPerSecond;
	}
}
