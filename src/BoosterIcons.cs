using System.Collections.Generic;
using GarnoNo;
using UnityEngine;

/// <summary>
/// Initializes every listed booster icon once and refreshes them every frame.
/// </summary>
public class BoosterIcons : RGMonoBehaviour
{
    [SerializeField] private List<BoosterIconHandler> icons;

    // Start is called before the first frame update
    void Start()
    {
        foreach (var boosterIconHandler in icons)
        {
            boosterIconHandler.Initialize();
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var boosterIconHandler in icons)
        {
            boosterIconHandler.UpdateIcon();
        }
    }
    
}
