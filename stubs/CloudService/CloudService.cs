// Stand-in for the cloud login service, a server that can't be had: see README. It answers the one
// request that FenneDex makes, GET api/device/logininfo/{deviceId}, from a recorders file in the
// format of stubs/OscarDotNet/recorders.xml.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: CloudService <prefix, such as http://127.0.0.1:8085/> <recorders file>");
                Environment.Exit(2);
            }
            using (var server = new LoginInfoServer(args[0], args[1]))
            {
                server.Start();
                Console.WriteLine("Serving " + args[0] + " until stopped.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    public class LoginInfoServer : IDisposable
    {
        const string Route = "api/device/logininfo/";
        readonly HttpListener listener = new HttpListener();
        readonly string recordersFile;

        public LoginInfoServer(string prefix, string recordersFile)
        {
            this.recordersFile = recordersFile;
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        /// <summary>
        /// 200 with the device's login information when the Basic credentials are its recorder's;
        /// 403 when they are not; 404 for any other device or path.
        /// </summary>
        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            XElement recorder = null;
            if (context.Request.HttpMethod == "GET" && path.StartsWith(Route))
            {
                string deviceId = Uri.UnescapeDataString(path.Substring(Route.Length));
                recorder = XDocument.Load(recordersFile).Root.Elements("Recorder")
                    .FirstOrDefault(r => (string)r.Attribute("DeviceId") == deviceId);
            }

            byte[] body = Array.Empty<byte>();
            if (recorder == null)
            {
                context.Response.StatusCode = 404;
            }
            else if (Credentials(context.Request) != (string)recorder.Attribute("UserName") + ":" + (string)recorder.Attribute("Password"))
            {
                context.Response.StatusCode = 403;
            }
            else
            {
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                body = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    content = new
                    {
                        userName = (string)recorder.Attribute("UserName"),
                        uuid = (string)recorder.Attribute("DeviceId"),
                        deviceName = (string)recorder.Attribute("DeviceName"),
                        tenantId = (string)recorder.Attribute("CompanyId")
                    }
                });
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static string Credentials(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                return null;
            }
            try
            {
                return Encoding.Latin1.GetString(Convert.FromBase64String(header.Substring(6)));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
