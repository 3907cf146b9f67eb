using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the Unity player's part. It opens the loading scene, which loads
/// "main_scene", runs the frame loop until the game quits, and takes typed commands for the
/// player's taps (see Commands). The server address is the first argument or GAME_SERVER.
/// </summary>
static class Program
{
    public static void Main(string[] args)
    {
        Config.serverAddress = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER") ?? Config.serverAddress;
        MainScene.Register();
        SceneManager.LoadScene("loading_scene");

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            inputEnded = true;
        }) { IsBackground = true }.Start();

        string shown = null;
        while (!Engine.IsQuitting && !(inputEnded && lines.IsEmpty))
        {
            Engine.Step();
            string command;
            bool commanded = false;
            while (!Engine.IsQuitting && lines.TryDequeue(out command))
            {
                Commands.Run(command);
                Engine.Step();
                commanded = true;
            }
            // The screen is printed after each command, and whenever it changes.
            string screen = Commands.Screen();
            if (!Engine.IsQuitting && (commanded || screen != shown))
            {
                Console.Write(screen);
                shown = screen;
            }
            Thread.Sleep(10);
        }
    }
}
