/*
 * Public methods that create or destroy the AdsManager banner; Start and Update are empty.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class BannerTest : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void BannerOn()
    {
        MonoSingleton<AdsManager>.Instance.CreateBanner();
    }

    public void BannerOff()
    {
        MonoSingleton<AdsManager>.Instance.ClearBanner();
    }
}
