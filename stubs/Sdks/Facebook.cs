// Stand-in for the Facebook SDK (Facebook.Unity): Init marks it initialised and calls back; ActivateApp is recorded.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>How many times the app was reported activated.</summary>
        public static int ActivateAppCount { get; private set; }

        /// <summary>
        /// Calls onInitComplete back at once. The SDK's own UI never covers the game here, so onHideUnity is never called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialised");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            ActivateAppCount++;
            Debug.Log("Facebook: app activated");
        }
    }
}
