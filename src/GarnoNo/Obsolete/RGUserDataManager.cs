using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Obsolete
{
    /// <summary>
    /// The player's balance: Currency is the real, saved amount; VisibleCurrency is the amount the
    /// counter shows, which may lag behind until SyncCurrency.
    /// </summary>
    public class RGUserDataManager : MonoSingleton<RGUserDataManager>
    {
        public static readonly string CURRENCY_KEY = "Currency";

        /// <summary>
        /// Balance a new player starts with.
        /// </summary>
        public double StartingCurrency = 100;

        public UnityAction<double> OnCurrencyUpdate;
        public UnityAction<double, bool> OnVisibleCurrencyUpdate;

        private double currency;
        private double visibleCurrency;

        /// <summary>
        /// True when no balance was saved before this launch.
        /// </summary>
        public bool IsNewUser { get; private set; }

        /// <summary>
        /// Saved as a string in the invariant culture; listeners get the new value after it is saved.
        /// </summary>
        public double Currency
        {
            get => currency;
            set
            {
                currency = value;
                PlayerPrefs.SetString(CURRENCY_KEY, value.ToString(CultureInfo.InvariantCulture));
                OnCurrencyUpdate?.Invoke(value);
            }
        }

        public double VisibleCurrency
        {
            get => visibleCurrency;
            set
            {
                visibleCurrency = value;
                OnVisibleCurrencyUpdate?.Invoke(value, false);
            }
        }

        /// <summary>
        /// The same value as VisibleCurrency, but the counter jumps to it.
        /// </summary>
        public double VisibleCurrencyInstant
        {
            get => visibleCurrency;
            set
            {
                visibleCurrency = value;
                OnVisibleCurrencyUpdate?.Invoke(value, true);
            }
        }

        /// <summary>
        /// A new player's starting balance is saved at once, so the next launch is not new.
        /// </summary>
        public override void Init()
        {
            IsNewUser = !PlayerPrefs.HasKey(CURRENCY_KEY);
            if (IsNewUser)
            {
                currency = StartingCurrency;
                PlayerPrefs.SetString(CURRENCY_KEY, currency.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                currency = Convert.ToDouble(PlayerPrefs.GetString(CURRENCY_KEY, "0"), CultureInfo.InvariantCulture);
            }

            visibleCurrency = currency;
        }

        public void SyncCurrency()
        {
            VisibleCurrency = Currency;
        }
    }
}
