/*
 * Spawns floating money labels and tracks the ones still animating. AddMoney doubles the amount
 * while WorkFaster is active and reports it to GameManager. It then picks a spot beside the
 * product, alternating sides on each call, and retries to avoid live labels. Each label credits
 * the player and removes itself from GainedMoneys when its animation ends.
 */
using System;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using Random = UnityEngine.Random;

public class MoneyManager : MonoSingleton<MoneyManager>
{
    public List<MoneyGained> GainedMoneys;
    private float posY;
    private float offsetY = 1.4f;
    bool spawnOnRight = true;

    void Awake()
    {
    }

    void Start()
    {
        GainedMoneys = new List<MoneyGained>();
    }

    //Spawn money in WorldSpaceCanvas.
    public void AddMoney(double amount,float productPosY)
    {
        var _moneyObj = ObjectPooler.Instance.GetPooledObject<MoneyGained>();

        amount *= MonoSingleton<MarketManager>.Instance.IsBoosterActive(BoosterType.WorkFaster) ? 2 : 1;
        MonoSingleton<GameManager>.Instance.CurrencyAdded(amount);
        posY = productPosY;
        Vector3 _randomPositionForMoney = GetRandomPositionForMoney();

        //Find proper location.
        for (int i = 0; i < 5; i++)
        {
            if (CanLocateMoney(_randomPositionForMoney))
            {
                break;
            }

            _randomPositionForMoney = GetRandomPositionForMoney();
        }

        _randomPositionForMoney.y += offsetY;

        _moneyObj.ShowAlt(amount, _randomPositionForMoney);
        GainedMoneys.Add(_moneyObj);
    }

    private bool CanLocateMoney(Vector3 position)
    {
        foreach (var currMoney in GainedMoneys)
        {
            if (Math.Abs(position.x - currMoney.transform.position.x) < 1.2f)
            {
                // The candidate's y is offset by offsetY because labels are placed at y + offsetY.
                if (Math.Abs(position.y + offsetY - currMoney.transform.position.y) < 0.28f)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private Vector3 GetRandomPositionForMoney()
    {
        var _chance = Random.Range(0, 100);
        float _innerEdge;
        float _outerEdge;
        if (spawnOnRight)
        {
            _innerEdge = 160;
            _outerEdge = 200;
        }
        else
        {
            _innerEdge = -115;
            _outerEdge = -155;
        }

        spawnOnRight = !spawnOnRight;
        // The right side spans x 1.6 to 2.0, and the left side spans −1.15 to −1.55.
        var _randomX = Random.Range(_innerEdge, _outerEdge) / 100.0f;
        return new Vector2(_randomX, posY);
    }
}
