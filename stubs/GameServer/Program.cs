// A stand-in for the game's server, not the real server: it answers the client's calls from a
// small state of its own (data.json), in the wire format of the README.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// dotnet run --project stubs/GameServer -- &lt;port&gt; [data file] [--cdn &lt;port&gt;] [--save]
    /// Listens on 127.0.0.1. POST: an array of calls, answered one by one. GET (any path, on this
    /// port or the --cdn port): a blank placeholder image. --save writes the state back to the data
    /// file after each request; without it the file is only read.
    /// </summary>
    public static class Program
    {
        // A 1x1 transparent PNG.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private static readonly object Lock = new object();

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: GameServer <port> [data file] [--cdn <port>] [--save]");
                return 1;
            }
            int port = int.Parse(args[0]);
            string dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            int cdnPort = 0;
            bool save = false;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--cdn") cdnPort = int.Parse(args[++i]);
                else if (args[i] == "--save") save = true;
                else dataFile = args[i];
            }

            var state = new State(JObject.Parse(File.ReadAllText(dataFile)));
            var dispatcher = new Dispatcher(state);
            Services.RegisterAll(dispatcher);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            if (cdnPort > 0)
            {
                listener.Prefixes.Add("http://127.0.0.1:" + cdnPort + "/");
            }
            listener.Start();
            Console.WriteLine("GameServer stand-in on 127.0.0.1:" + port + (cdnPort > 0 ? " (cdn " + cdnPort + ")" : "") + ", data " + dataFile);

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    if (context.Request.HttpMethod == "POST")
                    {
                        string body;
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            body = reader.ReadToEnd();
                        }
                        string answer;
                        lock (Lock)
                        {
                            answer = dispatcher.Answer(JArray.Parse(body)).ToString(Formatting.None);
                            if (save)
                            {
                                File.WriteAllText(dataFile, state.Data.ToString(Formatting.Indented));
                            }
                        }
                        Write(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(answer));
                    }
                    else
                    {
                        Write(context.Response, 200, "image/png", BlankPng);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Write(context.Response, 400, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private static void Write(HttpListenerResponse response, int status, string type, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
