// Stand-in for the Unity player: it does the player's part and no more. It creates the GameObject
// that a scene would hold with the game's start component (Bootstrap), runs its Awake and Start,
// then runs frames on the Unity stand-in's frame loop until the frames or seconds given on the
// command line have passed, or Application.Quit is called.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace UnityPlayer {
  public static class Program {
    /// <summary>
    /// UnityPlayer [frames] [--seconds S]: with neither, it runs until Application.Quit.
    /// </summary>
    public static int Main(string[] args) {
      int frames = -1;
      double seconds = -1;
      for (int i = 0; i < args.Length; i++) {
        if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
        else frames = int.Parse(args[i], CultureInfo.InvariantCulture);
      }
      PlayerLoop.Load(typeof(Bootstrap));
      var clock = Stopwatch.StartNew();
      while (!PlayerLoop.QuitRequested && frames-- != 0 && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds)) {
        PlayerLoop.Frame();
        Thread.Sleep(1000 / 30);
      }
      PlayerLoop.Quit();
      return 0;
    }
  }
}
