// Stand-in for the recorder SDK (OscarDotNet), which can't be had: see README. It reaches no real
// recorder: the recorders it knows are listed in an XML file (recorders.xml).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OscarDotNet
{
    /// <summary>
    /// Dispose() calls OnDisposeManagedResources() once.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        bool disposed;

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            OnDisposeManagedResources();
        }

        protected virtual void OnDisposeManagedResources()
        {
        }
    }

    public class OscarContext
    {
        readonly ManualResetEvent stopped = new ManualResetEvent(false);

        /// <summary>
        /// Blocks until Stop().
        /// </summary>
        public void Run()
        {
            stopped.WaitOne();
        }

        public void Stop()
        {
            stopped.Set();
        }

        public OscarPlayer CreatePlayer()
        {
            return new OscarPlayer();
        }

        public RenderSurface CreateRenderSurface(IntPtr window)
        {
            return new RenderSurface();
        }

        public Task<OscarDvr> StartConnectDvr(string hostName, string userName, string password, int httpPort, int httpsPort)
        {
            return Connect(r => (string)r.Attribute("HostName") == hostName, "at " + hostName, userName, password);
        }

        public Task<OscarDvr> StartConnectCloudDvr(string cloudUrl, string stunServer, string companyId, string userName, string password, string deviceId)
        {
            return Connect(r => (string)r.Attribute("DeviceId") == deviceId && (string)r.Attribute("CompanyId") == companyId,
                "with device id " + deviceId, userName, password);
        }

        static Task<OscarDvr> Connect(Func<XElement, bool> match, string which, string userName, string password)
        {
            return Task.Run(() =>
            {
                XElement recorder = Recorders.Find(match) ?? throw new InvalidOperationException("No recorder " + which + ".");
                if ((string)recorder.Attribute("UserName") != userName || (string)recorder.Attribute("Password") != password)
                {
                    throw new UnauthorizedAccessException("Wrong user name or password for the recorder " + which + ".");
                }
                return new OscarDvr(recorder, match);
            });
        }
    }

    /// <summary>
    /// The recorders file: the path in OSCAR_RECORDERS, else recorders.xml in the application's
    /// folder.
    /// </summary>
    static class Recorders
    {
        public static XElement Find(Func<XElement, bool> match)
        {
            string path = Environment.GetEnvironmentVariable("OSCAR_RECORDERS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recorders.xml");
            }
            return XDocument.Load(path).Root.Elements("Recorder").FirstOrDefault(match);
        }
    }
}
