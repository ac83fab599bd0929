/*
 * Checks ImageLoader against a local HttpListener that records every path asked for. Frames runs
 * each coroutine to its end inside StartCoroutine, so every LoadImage call finishes before the
 * next line. That lets the test assert at once on the textures handed back, on the single download
 * of a repeated address and on the null handed back for a 404.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GalsaNia.Core.Util;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game {
  public class ImageLoaderTests {
    /// <summary>Steps each routine to its end, as the frame loop would.</summary>
    public class Frames : ICoroutineStarter {
      /// <summary>
      /// MoveNext is called every 5 ms until the routine ends or 10 seconds pass; the asserts below
      /// rely on the callbacks having run by then.
      /// </summary>
      public void StartCoroutine(IEnumerator routine) {
        var clock = Stopwatch.StartNew();
        while (routine.MoveNext() && clock.Elapsed < TimeSpan.FromSeconds(10)) Thread.Sleep(5);
      }
    }

    [Fact]
    public void AnImageIsDownloadedOnceAndAFailedLoadHandsNull() {
      // Binding to port 0 lets the system pick a free port; the listener is stopped so that
      // HttpListener can take that port.
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
      probe.Stop();
      using var listener = new HttpListener();
      listener.Prefixes.Add(url);
      listener.Start();
      var paths = new ConcurrentQueue<string>();
      // A PNG header of a 4x2 image.
      var png = new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 2 };
      // Serves requests in the background: it records each path, writes the bytes for /a.png and
      // answers every other path with 404.
      Task.Run(() => {
        while (listener.IsListening) {
          var context = listener.GetContext();
          paths.Enqueue(context.Request.Url.AbsolutePath);
          if (context.Request.Url.AbsolutePath == "/a.png") context.Response.OutputStream.Write(png, 0, png.Length);
          else context.Response.StatusCode = 404;
          context.Response.Close();
        }
      });

      var loader = new ImageLoader(new Frames());
      // missing starts out non-null, so the null assert proves that the callback handed null.
      Texture2D first = null, second = null, missing = new Texture2D(1, 1);
      loader.LoadImage(url + "a.png", image => first = image);
      loader.LoadImage(url + "a.png", image => second = image);
      loader.LoadImage(url + "missing.png", image => missing = image);

      Assert.Equal(4, first.width);
      Assert.Equal(2, second.height);
      // Exactly one recorded path is /a.png, so the second load of the same address made no
      // request.
      Assert.Single(paths, "/a.png");
      Assert.Null(missing);
    }
  }
}
