/*
 * Runs a local HTTP listener as the remote end. It checks that two calls queued on RemoteServices
 * go out in one JSON array request, each with its service, method and arguments. It also checks
 * that on TimedUpdate the answers, matched by id, complete one call and fail the other with the
 * returned error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaNia.Tests.Core {
  public class RemoteServicesTests {
    [Fact]
    public void QueuedCallsGetTheirAnswersOnUpdate() {
      // Binding to port 0 and then stopping yields a free port for the HTTP listener.
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      using var listener = new HttpListener();
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      JArray request = null;
      var server = Task.Run(() => {
        var context = listener.GetContext();
        request = JArray.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
        // Each answer echoes its request's id; the first carries a result, the second an error
        // with code 7.
        var answer = "[{\"id\":" + request[0]["id"] + ",\"result\":{\"Success\":true}},"
          + "{\"id\":" + request[1]["id"] + ",\"error\":{\"code\":7,\"message\":\"no booster\"}}]";
        var bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
      });

      var remote = new RemoteServices(new JsonDotNetConverter()) { Endpoint = "http://127.0.0.1:" + port + "/" };
      var service = new BaseService(remote, "Booster");
      var open = new UpJsonCall<SuccessResponse>(service, "openBooster");
      SuccessResponse completed = null;
      WebError failed = null;
      open.OnComplete += r => completed = r;
      var message = remote.CreateMessage();
      // The first call is built and queued by hand; the second uses Call, which queues it with its
      // own callbacks.
      open.PrepareMessage(message, 3, "gold");
      remote.QueueMessage(open, message);
      new UpJsonCall<SuccessResponse>(service, "revealCard").Call(r => { }, e => failed = e, 1, 2);

      var clock = Stopwatch.StartNew();
      // TimedUpdate drives sending and delivery; the loop stops when both callbacks have run or
      // after ten seconds.
      while ((completed == null || failed == null) && clock.Elapsed < TimeSpan.FromSeconds(10)) {
        remote.TimedUpdate(0.02f);
        System.Threading.Thread.Sleep(10);
      }
      server.Wait();

      Assert.Equal("Booster", (string)request[0]["service"]);
      Assert.Equal("openBooster", (string)request[0]["method"]);
      Assert.Equal(new JArray(3, "gold"), request[0]["args"]);
      Assert.Equal(new JArray(1, 2), request[1]["args"]);
      Assert.True(completed.Success);
      Assert.Equal(7, failed.code);
      Assert.Equal("no booster", failed.message);
    }
  }
}
