using System;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds the scene references and settings the other scripts ask for, drives the single loading
/// popup and applies machine upgrade side effects. At start it runs offline earnings, forwards bonus
/// spawns, saves the first day, builds the floor indicators and applies the saved background colour.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    public UnityAction<bool> OnSpecialProductSpawn;
    /// <summary>
    /// Reports each earned amount passed to CurrencyAdded; nothing is credited by it.
    /// </summary>
    public UnityAction<double> OnCurrencyAdded;

    [SerializeField] private CameraZoomHandler cameraZoomHandler;
    [SerializeField] private GameSettings settings;
    [SerializeField] private NotificationSettings notificationSettings;
    [SerializeField] private RubyFlowHandler rubyFlowHandler;
    [SerializeField] private Transform mainBuckTransform;
    [SerializeField] private PopupLoading loadingPopupTemplate;
    [SerializeField] private BonusManager bonusManager;
    [SerializeField] private OfflineEarningsHandler offlineEarningsHandler;
    [SerializeField] private FloorIndicator floorIndicatorTemplate;
    [SerializeField] private Transform floorIndicatorParent;
    [SerializeField] private Camera mainCamera;

    private PopupLoading loadingPopup;
    private readonly List<FloorIndicator> floorIndicators = new List<FloorIndicator>();

    public CameraZoomHandler CameraZoomHandler => cameraZoomHandler;
    public GameSettings Settings => settings;
    public NotificationSettings NotificationSettings => notificationSettings;
    public bool IsFactoryUnlockInProgress { get; set; }

    /// <summary>
    /// 1 on the first day played, 2 on the next calendar day, and so on.
    /// </summary>
    public int DayCount => Today - IDUserDataManager.Instance.FirstDay + 1;

    /// <summary>
    /// Local calendar days since the Unix epoch; FirstDay is saved in the same unit.
    /// </summary>
    private static int Today => (int)(DateTime.Now.Date - DateTime.UnixEpoch).TotalDays;

    private void Start()
    {
        if (!PlayerPrefs.HasKey(IDUserDataManager.FirstDayKey))
        {
            IDUserDataManager.Instance.FirstDay = Today;
        }

        ApplyBackgroundColor();
        bonusManager.OnSpecialProductSpawn += OnBonusSpecialProductSpawn;
        CreateFloorIndicators();
        offlineEarningsHandler.HandleOfflineEarnings();
    }

    public RubyFlowHandler GetRubyFlowHandler()
    {
        return rubyFlowHandler;
    }

    public Transform GetMainBuckTransform()
    {
        return mainBuckTransform;
    }

    /// <summary>
    /// Credits the real balance only; the visible counter rises as the flying rubies arrive.
    /// </summary>
    public void AddRealCurrency(double amount)
    {
        IDUserDataManager.Instance.Currency += amount;
    }

    public void CurrencyAdded(double amount)
    {
        OnCurrencyAdded?.Invoke(amount);
    }

    /// <summary>
    /// Applies what a bought upgrade changes at once; line speed and production are read live.
    /// </summary>
    public void MachineUpgrades(MachineUpgradeTypes type)
    {
        switch (type)
        {
            case MachineUpgradeTypes.MachineSize:
                FactoryManager.Instance.ActiveFactory.UpgradeMachineSize();
                break;
            case MachineUpgradeTypes.MachineSpeed:
                FactoryManager.Instance.OnMachineSpeedUpgrade?.Invoke();
                break;
        }
    }

    /// <summary>
    /// Shows one loading popup; a second call while it is shown does nothing.
    /// </summary>
    public void ShowLoadingPopup()
    {
        if (loadingPopup != null)
        {
            return;
        }

        loadingPopup = Instantiate(loadingPopupTemplate);
        PopupManager.Instance.Show(loadingPopup);
    }

    public void HideLoadingPopup()
    {
        if (loadingPopup == null)
        {
            return;
        }

        loadingPopup.Close();
        loadingPopup = null;
    }

    private void OnBonusSpecialProductSpawn()
    {
        OnSpecialProductSpawn?.Invoke(true);
    }

    /// <summary>
    /// The saved value is an RGBA hex string without the leading '#'.
    /// </summary>
    private void ApplyBackgroundColor()
    {
        string saved = PlayerPrefs.GetString(IDUserDataManager.BG_COLOR_KEY, string.Empty);
        if (saved.Length > 0 && ColorUtility.TryParseHtmlString("#" + saved, out Color color))
        {
            mainCamera.backgroundColor = color;
        }
    }

    /// <summary>
    /// One indicator per floor, labelled from 1; a tap moves to that floor and the target floor's
    /// indicator gets animator state 1, the others 0.
    /// </summary>
    private void CreateFloorIndicators()
    {
        for (int floor = 0; floor < FactoryManager.Instance.NumberOfFloors; floor++)
        {
            FloorIndicator indicator = Instantiate(floorIndicatorTemplate, floorIndicatorParent);
            indicator.Init(floor + 1);
            indicator.OnFloorTap += OnFloorTap;
            floorIndicators.Add(indicator);
        }

        FactoryManager.Instance.OnFloorChange += UpdateFloorIndicators;
        UpdateFloorIndicators(FactoryManager.Instance.TargetFloor);
    }

    private void OnFloorTap(int floor)
    {
        FactoryManager.Instance.SetFloor(floor);
    }

    private void UpdateFloorIndicators(int targetFloor)
    {
        for (int i = 0; i < floorIndicators.Count; i++)
        {
            floorIndicators[i].ChangeAnimState(i == targetFloor ? 1 : 0);
        }
    }
}
