using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Tests.Game {
  /// <summary>
  /// Runs the game as the player program does: the server stand-in on a free port of 127.0.0.1
  /// (with its own copy of the data file, changed by the test where it must), the game's manifest
  /// and placeholder clip and a config pointing at that port, and Bootstrap on the frame loop.
  /// </summary>
  public sealed class GameRun : IDisposable {
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "galsania-" + Guid.NewGuid().ToString("N"));
    public readonly string DataFile;

    public GameRun(Func<string, string> changeData = null) {
      Directory.CreateDirectory(Path.Combine(Folder, "Resources"));
      DataFile = Path.Combine(Folder, "data.json");
      var data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
      File.WriteAllText(DataFile, changeData == null ? data : changeData(data));
      var port = FreePort();
      var server = new Thread(() => global::GameServer.Program.Main(new[] { port.ToString(), DataFile })) { IsBackground = true };
      server.Start();
      foreach (var shipped in new[] { "manifest.xml", "blank.wav" }) File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", shipped), Path.Combine(Folder, "Resources", shipped));
      var config = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config.xml")).Replace(":8480/", ":" + port + "/");
      File.WriteAllText(Path.Combine(Folder, "Resources", "config.xml"), config);
      Resources.Folder = Path.Combine(Folder, "Resources");
      Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Folder);
      // Each run is a first start of the game's process: Const's and Loca's lookups, kept for the process, start empty.
      typeof(GalsaNia.Quatatia.Services.Const).GetField("_gameConstants", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      typeof(GalsaNia.Quatatia.Services.Loca).GetField("_loca", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      WaitForServer(port);
    }

    public IMessageBus Bus {
      get { return ServiceLocator.Instance.GetService<IMessageBus>(); }
    }

    public T Service<T>() {
      return ServiceLocator.Instance.GetService<T>();
    }

    public void Start() {
      PlayerLoop.Load(typeof(Bootstrap));
    }

    /// <summary>
    /// Starts the game and runs it until the player's park has arrived.
    /// </summary>
    public static GameRun Started(GameRun game) {
      var parkHandled = false;
      game.Start();
      game.Bus.Subscribe<GalsaNia.Quatatia.Park.Messages.CompleteParkHandledMessage>(m => parkHandled = true);
      Xunit.Assert.True(game.RunUntil(() => parkHandled));
      return game;
    }

    /// <summary>
    /// Runs frames of a second of game time each until the condition holds or the given seconds of
    /// real time have passed.
    /// </summary>
    public bool RunUntil(Func<bool> condition, double seconds = 10) {
      var end = DateTime.UtcNow.AddSeconds(seconds);
      while (!condition()) {
        if (DateTime.UtcNow > end) return false;
        PlayerLoop.Frame(1f);
        Thread.Sleep(10);
      }
      return true;
    }

    /// <summary>
    /// Tears the services down as a restart does, so the next run in this process starts afresh.
    /// </summary>
    public void Dispose() {
      Bus.Publish(new DeInitializeApplicationMessage(this));
      PlayerLoop.Quit();
    }

    private static int FreePort() {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    /// <summary>
    /// Waits for the server's listening socket without connecting to it: a connection that comes
    /// while the runtime's HttpListener is still starting crashes the process.
    /// </summary>
    private static void WaitForServer(int port) {
      for (int i = 0; i < 100; i++) {
        Thread.Sleep(50);
        if (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(each => each.Port == port)) return;
      }
    }
  }
}
