using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh Game scene from the start's builder, a fresh PlayerPrefs folder and the player loop run
/// as fast as it goes. No room server listens on the scene's port unless a test starts one.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameScene scene;
    protected readonly List<KeyValuePair<MessageBus.Params, object>> messages = new List<KeyValuePair<MessageBus.Params, object>>();

    protected GameTest() : this("127.0.0.1:9")
    {
    }

    protected GameTest(string server)
    {
        PlayerLoop.Clear();
        PlayerLoop.realTime = false;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pw-tests", Guid.NewGuid().ToString("N"));
        // The game's one scene lives as long as the app: no listener of an earlier test's scene stays.
        MessageBus.OnParamChanged = Record;
        scene = GameScene.Build(server);
        PlayerLoop.Run(0.1f);
    }

    public virtual void Dispose()
    {
        MessageBus.OnParamChanged -= Record;
        Input.SetKey(KeyCode.Space, false);
        Input.SetKey(KeyCode.LeftShift, false);
        PlayerLoop.Clear();
    }

    void Record(MessageBus.Params param, object value)
    {
        messages.Add(new KeyValuePair<MessageBus.Params, object>(param, value));
    }

    protected int Count(MessageBus.Params param)
    {
        return messages.Count(m => m.Key == param);
    }

    protected static IGameController Game
    {
        get { return GameControllerChooser.instance.gameController; }
    }

    protected static PlaneController Player
    {
        get { return Game.playerPlane; }
    }

    protected static PlaneController Bot
    {
        get { return Game.GetBotPlane(); }
    }

    protected static string Me
    {
        get { return Dordevel.Multiplayer.WANetworkManager.instance.userId; }
    }

    protected void StartOfflineMatch()
    {
        scene.Tap("play_offline");
        scene.Tap("start");
        Assert.True(PlayerLoop.RunUntil(() => !PauseScreenController.isPaused, 10));
    }

    protected static string RepoRoot
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "wa-server")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>The room server stand-in on a free loopback port; it answers once it prints its port.</summary>
    public sealed class RoomServer : IDisposable
    {
        public readonly int port;
        readonly Process m_Process;

        public RoomServer()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("node", "server.js " + port)
            {
                WorkingDirectory = Path.Combine(RepoRoot, "stubs", "wa-server"),
                RedirectStandardOutput = true,
            };
            m_Process = Process.Start(info);
            Assert.StartsWith("listening", m_Process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            m_Process.Kill();
            m_Process.Dispose();
        }
    }

    /// <summary>The start in a process of its own, in real time; it reads its input lines and logs to a buffer.</summary>
    public sealed class Client : IDisposable
    {
        readonly Process m_Process;
        readonly List<string> m_Lines = new List<string>();

        public string output
        {
            get { lock (m_Lines) return string.Join("\n", m_Lines); }
        }

        public Client(int port)
        {
            string data = Path.Combine(Path.GetTempPath(), "pw-tests", Guid.NewGuid().ToString("N"));
            var info = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --server 127.0.0.1:{1} --data \"{2}\"",
                Path.Combine(AppContext.BaseDirectory, "Example.dll"), port, data))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_Lines) m_Lines.Add(e.Data); };
            m_Process.BeginOutputReadLine();
        }

        public void Send(string line)
        {
            m_Process.StandardInput.WriteLine(line);
            m_Process.StandardInput.Flush();
        }

        /// <summary>Waits up to the given real seconds for an output line that contains the text.</summary>
        public bool WaitFor(string text, double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                lock (m_Lines)
                    if (m_Lines.Any(l => l.Contains(text)))
                        return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>The first group of the first output line that matches, waiting as WaitFor does.</summary>
        public string WaitForMatch(string pattern, double seconds)
        {
            var regex = new System.Text.RegularExpressions.Regex(pattern);
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                lock (m_Lines)
                    foreach (string line in m_Lines)
                        if (regex.IsMatch(line))
                            return regex.Match(line).Groups[1].Value;
                Thread.Sleep(100);
            }
            throw new TimeoutException(pattern);
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
                m_Process.Kill();
            m_Process.Dispose();
        }
    }
}
