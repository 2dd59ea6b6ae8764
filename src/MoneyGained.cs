/*
 * A pooled floating label showing money gained. ShowAlt sets the text and position, then starts
 * three tweens on unscaled time. These are a 0.25 s colour change to targetColor, a 0.7 s rise of
 * 1.5 units, and an alpha fade to 0 that begins at 0.5 s. Only when the fade completes is the
 * amount credited: to CollectCurrency if IsGather is on, otherwise to Currency. The label then
 * leaves MoneyManager's list and is deactivated.
 */
using GarnoNo;
using TMPro;
using UnityEngine;

public class MoneyGained : PoolableObject
{
    [SerializeField] private Color targetColor;
    [SerializeField] private TextMeshPro moneyAmountText;
    private double moneyToAdd;

    public void ShowAlt(double amount, Vector3 position)
    {
        moneyToAdd = amount;

        // Restores full alpha, which a previous use of this pooled object faded to 0.
        UpdateColors(1);
        moneyAmountText.text = $"+{moneyToAdd.AbbrivateNum()}$";

        transform.position = position;

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", moneyAmountText.color,
            "to", targetColor,
            "time", 0.25f,
            "onupdate", "OnColorUpdate",
            "ignoretimescale", true)
        );
        var _moveHash = iTween.Hash(
            "name", "MoveUpMoneyGained",
            "x", position.x,
            "y", position.y + 1.5f,
            "islocal", true,
            "time", 0.7f,
            "delay", 0.05f,
            "easetype", iTween.EaseType.easeOutCirc,
            "ignoretimescale", true);

        iTween.MoveTo(gameObject, _moveHash);

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", moneyAmountText.color.a,
            "to", 0f,
            "time", 0.15f,
            "delay", 0.5f,
            "onupdate", "OnAlphaUpdate",
            "ignoretimescale", true,
            "oncomplete", "OnMoveUpCompleted")
            );
    }

    private void OnAlphaUpdate(float newAlpha)
    {
        moneyAmountText.color = moneyAmountText.color.ChangeAlpha(newAlpha); 
    }
    
    private void OnColorUpdate(Color color)
    {
        moneyAmountText.color = color;
    }
    
    private void UpdateColors(float value)
    {
        moneyAmountText.color = moneyAmountText.color.ChangeAlpha(value);
    }

    private void OnMoveUpCompleted()
    {
        if (MonoSingleton<ABManager>.Instance.FirebaseConfigDetails.IsGather)
        {
            IDUserDataManager.Instance.CollectCurrency += moneyToAdd;
        }
        else
        {
            IDUserDataManager.Instance.Currency += moneyToAdd;
        }
        
        // Once removed, this label is no longer counted by MoneyManager's overlap checks.
        MonoSingleton<MoneyManager>.Instance.GainedMoneys.Remove(this);
        Deactivate();
        iTween.Stop(gameObject);
    }

    public override void Init()
    {
        moneyAmountText.color = Color.white;
    }

    public override void CleanUp()
    {
    }
}
