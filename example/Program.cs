using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the Game scene as Unity would load it and runs the player loop in real time. Standard input
/// is the player's hands, a line each: tap NAME [ARGUMENT], key KEYCODE down|up, wait SECONDS, quit.
/// Settings: --server host:port (the room server, default 127.0.0.1:4567), --data DIR (where PlayerPrefs live).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string server = "127.0.0.1:4567";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server")
                server = args[++i];
            else if (args[i] == "--data")
                Application.persistentDataPath = args[++i];
        }

        PlayerLoop.realTime = true;
        GameScene scene = GameScene.Build(server);
        // The scene's Start messages run before the player's first input, as in Unity.
        PlayerLoop.Frame();

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        float waitUntil = 0f;
        while (!Application.isQuitRequested)
        {
            while (Time.time >= waitUntil && lines.TryTake(out string line))
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                switch (words[0])
                {
                    case "tap":
                        scene.Tap(words[1], words.Length > 2 ? words[2] : null);
                        break;
                    case "key":
                        Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
                        break;
                    case "wait":
                        waitUntil = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            if (lines.IsCompleted && Time.time >= waitUntil)
                break;
            PlayerLoop.Frame();
        }
        PlayerLoop.Clear();
        return 0;
    }
}
