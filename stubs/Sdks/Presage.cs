// Stand-in for the Presage (Ogury) ads SDK: initialising it only prints a line.
using UnityEngine;

namespace PresageLib
{
    public static class Presage
    {
        public static void Initialize(string apiKey)
        {
            Debug.Log("Presage: initialised");
        }
    }
}
