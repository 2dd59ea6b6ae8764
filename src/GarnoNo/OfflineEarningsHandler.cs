/*
 * Credits rubies for the time the app spent closed or in the background. Elapsed seconds from
 * OfflineTimer are capped, added to persisted unpaid seconds, and turned into rubies by
 * CalculateEarnings. That method scales the seconds by the settings and ABManager multipliers,
 * adds offline-booster bonus seconds, and multiplies by RubiesPerSecond. Small amounts are paid at
 * once; larger ones open a popup whose reward payment clears the unpaid seconds, and while that
 * popup stays open later results only update it. On pause the same rate feeds three scheduled
 * notifications, and on resume the earnings are shown again and the notifications cleared.
 */
using System;
using System.Globalization;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
    public class OfflineEarningsHandler : MonoBehaviour
    {
        [SerializeField] private Transform RubyPosition;
        [SerializeField] private Camera rubyFlowCamera;
        /// <summary>
        /// Last computed ruby amount; a newly created popup is initialised with it.
        /// </summary>
        double rubiesToCollect = 0;
        
        [SerializeField] private PopupOfflineEarnings offlineEarningsPopupTemplate;
        /// <summary>
        /// Below this many counted seconds (4 minutes by default) rubies are credited directly
        /// without a popup, unless a popup is already open.
        /// </summary>
        [SerializeField] private double MinimumSecondsToShowPanel = 4 * 60;
        
        /// <summary>
        /// Persisted in PlayerPrefs as an invariant-culture string so it reads back the same
        /// whatever the device locale; holds counted seconds not yet paid out, which carry into the
        /// next calculation.
        /// </summary>
        private double unpaidSeconds
        {
            get { return Convert.ToDouble(PlayerPrefs.GetString("UnpaidSeconds", 0.ToString()), CultureInfo.InvariantCulture); }
            
            set { PlayerPrefs.SetString("UnpaidSeconds", value.ToString(CultureInfo.InvariantCulture)); }
        }
        bool isOfflineEarningsInitialized = false;
        
        private PopupOfflineEarnings previousPopup;

        /// <summary>
        /// Receives the ruby value of the booster's bonus seconds on every earnings calculation, or
        /// -1 when no offline booster covered the offline time.
        /// </summary>
        public UnityAction<double> OnOfflineBoosterCalculation;
        
        /// <summary>
        /// Pays without a popup: both the real and the instantly shown currency rise, and the
        /// unpaid seconds are cleared since they are now paid.
        /// </summary>
        void ShortTermEarnings(double rubies)
        {
            IDUserDataManager.Instance.Currency += rubies;
            IDUserDataManager.Instance.VisibleCurrencyInstant += rubies;
            unpaidSeconds = 0;
        }

        public void HandleOfflineEarnings()
        {
            // Registration runs once, so repeated calls don't add OnRubyFlowReach to the ruby flow
            // handler more than once.
            if (!isOfflineEarningsInitialized)
            {
                GameManager.Instance.GetRubyFlowHandler()
                    .AddOnRubyReach(OnRubyFlowReach)
                    .SetReferenceCamera(rubyFlowCamera);

                isOfflineEarningsInitialized = true;
            }
            
            // Earnings stay hidden during the tutorial until it reaches the ProductReady step;
            // when skipped, the elapsed time is not counted later, because the timestamp is reset
            // below.
            if (!TutorialManager.TutorialOnProgress || TutorialManager.CurrentTutorialStep >= TutorialStep.ProductReady)
            {
                ShowOfflineEarnings(isOnStart: true);
            }

            OfflineTimer.SetTimestamp();
        }

        bool ShortTermOverride()
        {
            return false;
        }

        /// <summary>
        /// Turns counted seconds into effective seconds. The stored timestamp is read as the
        /// log-off time before it is reset to now, so inside CalculateBoosterBonusSeconds
        /// OfflineTimer.Timestamp means the current time. Example: 600 s with multipliers 1.5 and 1
        /// gives 900 s; a booster that ran 200 s past log-off and has since ended adds min(200,
        /// 600) × 1.5 = 300, for 1200 s.
        /// </summary>
        double CalculationModify(double value)
        {
            DateTime logOffTime = OfflineTimer.Timestamp;
            OfflineTimer.SetTimestamp();
            
            double boosterBonusSeconds = CalculateBoosterBonusSeconds(value, logOffTime);
            double modifiedVal = value * GameManager.Instance.Settings.OfflineEarningsFinalMultiplier * ABManager.Instance.OfflineEarningsMultiplier;
            return modifiedVal + boosterBonusSeconds;
        }
        
        /// <summary>
        /// Counts how much of the offline time the OfflineBoost booster covered, scaled by the same
        /// multipliers, and reports its ruby value through OnOfflineBoosterCalculation; returns 0
        /// if the booster ended before log-off.
        /// </summary>
        public double CalculateBoosterBonusSeconds(double seconds, DateTime logOffTime)
        {
            double result = 0;
            bool isBonusActive = false;
            IdleBoosterDetails boosterDetails = MarketManager.Instance.GetBoosterWithType(BoosterType.OfflineBoost);
            DateTime endTime = boosterDetails.EndTimestamp;
            // Positive only if the booster was still running at log-off time.
            TimeSpan timeSpendOfflineWithBonus = endTime.Subtract(logOffTime);
            if (timeSpendOfflineWithBonus.TotalSeconds > 0)
            {
                // If the booster is still running now, the whole offline time gets the bonus;
                // otherwise only the seconds up to its end do, at most the counted seconds.
                if (endTime.Subtract(OfflineTimer.Timestamp).TotalSeconds > 0)
                {
                    result = seconds;
                }
                else
                {
                    result = Math.Min(timeSpendOfflineWithBonus.TotalSeconds, seconds);
                }
                result = CalculateBoosterBonusSecondsModify(result);
                isBonusActive = true;
            }

            // Runs whether or not a bonus applied, so listeners also learn of the no-bonus case.
            CalculateOfflineBonusEarnings(result, isBonusActive);

            return result;
        }

        double CalculateBoosterBonusSecondsModify(double value)
        {
            return value * GameManager.Instance.Settings.OfflineEarningsFinalMultiplier
                   * ABManager.Instance.OfflineEarningsMultiplier;
        }

        void CalculateOfflineBonusEarnings(double value, bool isBonusActive)
        {
            // -1 marks the no-booster case apart from a booster worth zero rubies.
            double bonusRubyEarning = isBonusActive ? value * RubiesPerSecond() : -1;

            if (OnOfflineBoosterCalculation != null)
                OnOfflineBoosterCalculation(bonusRubyEarning);
        }

        double ExtraSecondsOverride(DateTime timestamp)
        {
            return 0;
        }

        /// <summary>
        /// Sums, per floor, the average current power of the active products times two upgrade
        /// multipliers. Example: powers 10 and 20 average 15; MachineSize level 3 gives 1.3; speed,
        /// line and production levels 4, 2 and 5 give 1 + 2 × 0.23 = 1.46; the floor adds 15 × 1.3
        /// × 1.46 = 28.47 rubies per second.
        /// </summary>
        double RubiesPerSecond()
        {
            double machinesPower = 0;
            
            IdleMachineDetails machineSize = null;
            IdleMachineDetails machineSpeed = null;
            IdleMachineDetails lineSpeed = null;
            IdleMachineDetails productionLevel = null;
            
            // A non-zero CustomFactoryNumber limits the rate to one factory: products are read
            // from floor 0 and upgrades from floor CustomFactoryNumber - 1.
            if (ABManager.Instance.CustomFactoryNumber != 0)
            {
                int floorNumber = ABManager.Instance.CustomFactoryNumber - 1;

                double averagePower = 0d;
                int productCount = 0;
                
                foreach (IdleProductDetails productDetails in MarketManager.Instance.GetActiveProductsForFloor(0))
                {
                    averagePower += productDetails.GetCurrentPower();
                    productCount++;
                }

                // A floor with no active products keeps averagePower at 0 and adds nothing, with
                // no division by zero.
                if (productCount > 0)
                    averagePower /= productCount;
                
                // Machine sizes 
                machineSize = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, floorNumber);

                // Machine Speed 
                machineSpeed = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, floorNumber);
                
                // Line Speed
                lineSpeed = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, floorNumber);
                
                // Production Level
                productionLevel = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.Production, floorNumber);

                var machineSizeMultiplier = 1 + machineSize.CurrentLevel * 0.1f;
                
                // The lowest of the three speed-related upgrade levels sets the speed bonus.
                var machineSpeedMultiplier = 1 + Mathf.Min(machineSpeed.CurrentLevel, lineSpeed.CurrentLevel, productionLevel.CurrentLevel) * 0.23f;
                
                machinesPower += averagePower * machineSizeMultiplier * machineSpeedMultiplier;
            }

            else
            {
                // Otherwise each floor from 0 to NumberOfFloors - 1 contributes; with no floors
                // the rate is 0.
                for (int i = 0; i < FactoryManager.Instance.NumberOfFloors; i++)
                {
                    double averagePower = 0d;
                    int productCount = 0;

                    foreach (IdleProductDetails productDetails in MarketManager.Instance.GetActiveProductsForFloor(i))
                    {
                        averagePower += productDetails.GetCurrentPower();
                        productCount++;
                    }

                    if (productCount > 0)
                        averagePower /= productCount;
                
                    // Machine sizes 
                    machineSize = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSize, i);

                    // Machine Speed 
                    machineSpeed = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.MachineSpeed, i);
                
                    // Line Speed
                    lineSpeed = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.LineSpeed, i);
                
                    // Production Level
                    productionLevel = MarketManager.Instance.GetMachineUpgradeWithType(MachineUpgradeTypes.Production, i);
                    
                    var machineSizeMultiplier = 1 + machineSize.CurrentLevel * 0.1f;
                
                    var machineSpeedMultiplier = 1 + Mathf.Min(machineSpeed.CurrentLevel, lineSpeed.CurrentLevel, productionLevel.CurrentLevel) * 0.23f;

                    machinesPower += averagePower * machineSizeMultiplier * machineSpeedMultiplier;
                }
            }

            return machinesPower;
        }

        double MaximumSecondsAllowed
        {
            get
            {
                return ABManager.Instance.OfflineEarningsMaxSeconds;
            }
        }

        public Transform GetRubyTransform()
        {
            return RubyPosition;
        }

        void CalculationFinished(double rubies)
        {
        }

        /// <summary>
        /// Called by the ruby flow handler as animated rubies arrive, raising only the visible
        /// currency.
        /// </summary>
        void OnRubyFlowReach(double value)
        {
            IDUserDataManager.Instance.VisibleCurrency += (value);
        }

        /// <summary>
        /// Can run while a popup is open; the new total is then passed to it through
        /// UpdateRubyGained.
        /// </summary>
        public void ShowOfflineEarnings(bool isOnStart = false, bool collectDoubleEnabled = false)
        {
            // Elapsed time goes through Helper.Clamp with 0 and MaximumSecondsAllowed; unpaid
            // seconds from earlier calls are added after that, outside the clamp.
            double seconds = Helper.Clamp(0, this.MaximumSecondsAllowed, OfflineTimer.ElapsedSeconds);
            seconds += unpaidSeconds;

            double newSeconds = seconds + ExtraSecondsOverride(OfflineTimer.Timestamp);
            // Stored before payment so the seconds survive if the app closes before the reward is
            // paid; the paying paths clear them again.
            unpaidSeconds = newSeconds;

            double rubies = CalculateEarnings(newSeconds);

            // Nothing is shown when the rate or the seconds come to zero; the unpaid seconds stay
            // stored.
            if (rubies <= 0)
            {
                return;
            }

            CalculationFinished(rubies);
            rubiesToCollect = rubies;

            // A popup still open from an earlier call takes the new amount instead of a second
            // popup opening.
            if (previousPopup != null)
            {
                previousPopup.UpdateRubyGained(rubies);
            }
            else if (newSeconds < MinimumSecondsToShowPanel || ShortTermOverride())
            {
                ShortTermEarnings(rubies);
                return;
            }
            else
            {
                // The popup reports closing through OnClose, which clears previousPopup, and
                // payment through OnRewardPaid, which clears the unpaid seconds.
                PopupOfflineEarnings popup = Instantiate(offlineEarningsPopupTemplate);
                popup.OnClose += OnPopupClose;
                PopupManager.Instance.Show(popup, 0);
                popup.IsOnStart = isOnStart;
                popup.RubyPosition = RubyPosition;
                popup.Init(rubiesToCollect);
                popup.collectDoubleEnabled = collectDoubleEnabled;
                popup.OnRewardPaid += ResetUnpaidSeconds;
                
                previousPopup = popup;
            }
        }

        /// <summary>
        /// Example: a rate of 28.47 per second over 1200 effective seconds gives 34,164 rubies.
        /// </summary>
        double CalculateEarnings(double seconds)
        {
            seconds = CalculationModify(seconds);

            return RubiesPerSecond() * seconds;
        }
        
        public void OnPopupClose(PopupBase sender)
        {
            previousPopup = null;
        }


        /// <summary>
        /// Saving the time at quit lets the next launch measure offline seconds from this moment.
        /// </summary>
        void OnApplicationQuit()
        {
            OfflineTimer.SetTimestamp();
        }

        /// <summary>
        /// On pause, schedules three reminders that estimate a full offline session; on resume,
        /// shows the earnings and cancels the reminders.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                double addition = 0;
                IdleBoosterDetails boosterDetails = MarketManager.Instance.GetBoosterWithType(BoosterType.OfflineBoost);
                // Counts only a booster still running now.
                TimeSpan timeSpendOfflineWithBonus = boosterDetails.EndTimestamp.Subtract(DateTime.UtcNow);
                if (timeSpendOfflineWithBonus.TotalSeconds > 0)
                {
                    // Adds the booster's configured TimeAdd seconds to the estimate when the
                    // booster is still running.
                    addition += boosterDetails.Setup.TimeAdd;
                }
                OfflineTimer.SetTimestamp();
                
                // Reminders fire 1, 3 and 5 days from now (86400 × 1, 3 and 5 seconds); each picks
                // a random text context but shows the same ruby amount.
                for (int i = 0; i < 3; i++)
                {
                    NotificationContext context = MonoSingleton<GameManager>.Instance.NotificationSettings.Contexts.GetRandom();
                
                    // Estimate for the longest countable stay: booster seconds plus
                    // OfflineEarningsMaxSeconds, both scaled by the two multipliers.
                    var maxTime = CalculateBoosterBonusSecondsModify(addition) +
                                  ABManager.Instance.OfflineEarningsMaxSeconds *
                                  GameManager.Instance.Settings.OfflineEarningsFinalMultiplier *
                                  ABManager.Instance.OfflineEarningsMultiplier;

                    var rubies = maxTime * RubiesPerSecond();

                    string message =
                        $"{context.FirstPart} {context.SecondPart} {rubies.AbbrivateNum()}. {context.ThirdPart}";

                    NotificationManager.ScheduleNotification(message,
                        DateTime.UtcNow.AddSeconds(86400 * (2 * i + 1)));
                }
            }
            else
            {
                if (!TutorialManager.TutorialOnProgress || TutorialManager.CurrentTutorialStep >= TutorialStep.ProductReady)
                {
                    ShowOfflineEarnings();
                }

                // Pending reminders are cancelled once the player is back.
                NotificationManager.ClearAllNotifications();
                OfflineTimer.SetTimestamp();
            }
        }

        void ResetUnpaidSeconds()
        {
            unpaidSeconds = 0;
        }
    }
}
