/*
 * Registers the main scene by name, loads it, then runs the player on console input and output.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Player.Register(MainScene.Name, MainScene.Build);
        Player.Load(MainScene.Name);
        Player.Run(Console.In, Console.Out);
    }
}
