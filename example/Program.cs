using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: registers the scenes and assets, loads "Launcher" and runs the console on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Launcher");
        EngineConsole.Run(Console.In);
    }
}
