using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // The main scene is not built yet: until it is, "MainScene" loads empty.
        Player.Register("MainScene", () => { });
        Player.Load("MainScene");
        Player.Run(Console.In, Console.Out);
    }
}
