/*
 * Collects developer overrides from UI callbacks into fields: a group index, a factory index, a
 * money amount, a no-ads flag and an optional background colour. OnApplySettings then wipes
 * PlayerPrefs, writes those values, destroys the IDUserDataManager object and reloads MainScene.
 * The colour picker reports every change into tempColor, and only OnColorPickerSaveTap copies it
 * to bgColor, so an unsaved pick is never applied. OnResetSaveData wipes PlayerPrefs and reloads
 * without writing anything.
 */
using System;
using System.Globalization;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeveloperPanelHandler : RGMonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI versionText;

    [SerializeField]
    private ColorPicker ColorPicker;

    private int groupKey;
    private int factoryKey;
    private double customMoney;
    private bool noAds;
    private bool changeBG;
    private Color bgColor;
    private Color tempColor;

    private void Start()
    {
        ColorPicker.onValueChanged.AddListener(delegate (Color color)
        {
            tempColor = color;
        });

        groupKey = 0;
        customMoney = 200f;
        versionText.text = string.Format(versionText.text, Application.version);
    }

    public void OnProductChange(int option)
    {
        // Option 0 is stored as 57 and option 3 as 60; if this never fires, groupKey keeps the 0
        // set in Start and 0 is written.
        groupKey = option + 57;
        Debug.Log("Product: " + option);
    }

    public void OnFactoryChange(int option)
    {
        factoryKey = option;
    }

    public void OnMoneyChange(string text)
    {
        // Empty or non-numeric input counts as 0. The floor below then raises it, so the stored
        // amount is never under 200.
        if (!string.IsNullOrEmpty(text))
            double.TryParse(text, out customMoney);
        else
            customMoney = 0;

        customMoney = Math.Max(customMoney, 200f);

        Debug.Log("Money: " + text);
    }

    public void OnAdsChange(bool isOn)
    {
        noAds = isOn;
    }

    public void OnColorPickerChange(bool isOn)
    {
        changeBG = isOn;

        // Switching off hides nothing and keeps bgColor; it only stops OnApplySettings from
        // writing the colour.
        if(isOn)
            ColorPicker.gameObject.SetActive(true);
    }

    public void OnColorPickerSaveTap()
    {
        bgColor = tempColor;

        ColorPicker.gameObject.SetActive(false);
    }

    public void OnApplySettings()
    {
        // Because of this wipe, every key not rewritten below is gone after apply, including a
        // saved colour when changeBG is off.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        PlayerPrefs.SetInt(Constants.AB_GROUP_KEY, groupKey);
        // Invariant culture writes 250.5 as "250.5" on every device locale, never "250,5".
        PlayerPrefs.SetString(IDUserDataManager.CURRENCY_KEY, customMoney.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(Constants.DEV_MODE_NO_ADS_KEY, noAds ? 1 : 0);
        PlayerPrefs.SetInt(IDUserDataManager.CUSTOM_FACTORY, factoryKey);

        if (changeBG)
        {
            // Hex RRGGBBAA without '#', e.g. opaque red is FF0000FF.
            string myColor = ColorUtility.ToHtmlStringRGBA(bgColor);
            PlayerPrefs.SetString(IDUserDataManager.BG_COLOR_KEY, myColor);
        }

        Destroy(IDUserDataManager.Instance.gameObject);

        SceneManager.LoadScene("MainScene");
    }

    public void OnResetSaveData()
    {
        PlayerPrefs.DeleteAll();
        DestroyImmediate(IDUserDataManager.Instance.gameObject);
        SceneManager.LoadScene("MainScene");
    }
}
