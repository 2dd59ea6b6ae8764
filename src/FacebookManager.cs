/*
 * Initialises the Facebook SDK on Awake, or just logs an app activation if it is already
 * initialised, and sets Time.timeScale to 0 while the SDK reports the game hidden and back to 1
 * when shown.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
    private void Awake()
    {
        // Check if Facebook SDK has been previously initialized
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            // Always 1, not any scale in use before hiding.
            Time.timeScale = 1;
        }
    }
}
