using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OscarDotNet;

namespace FenneDex.Model
{
    /// <summary>
    /// Dvr wraps one OscarDvr connection together with the cameras it reports; DvrManager opens
    /// connections through an OscarContext and files each Dvr under an integer id counting up from
    /// 1. Disposing the manager disposes every Dvr, and each Dvr disposes its OscarDvr.
    /// </summary>
    public class Dvr : DisposableBase
    {
        readonly OscarDvr oscarDvr;
        /// <summary>
        /// Filled in the constructor and refilled in place by Refresh. Cameras returns this same
        /// instance, so callers see those changes.
        /// </summary>
        readonly List<Camera> cameras = new List<Camera>();

        public Dvr(OscarDvr oscarDvr)
        {
            this.oscarDvr = oscarDvr;

            foreach (CameraInfo info in oscarDvr.GetCameraInfo())
            {
                cameras.Add(new Camera(info));
            }
        }

        public bool IsConnected
        {
            get { return oscarDvr.IsConnected; }
        }

        public string HostName
        {
            get { return oscarDvr.HostName; }
        }

        public string UserName
        {
            get { return oscarDvr.UserName; }
        }

        public string Password
        {
            get { return oscarDvr.Password; }
        }

        public string DeviceId
        {
            get { return oscarDvr.DeviceId; }
        }

        /// <summary>
        /// Uses the device id when it is non-empty, otherwise the host name.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(oscarDvr.DeviceId))
                {
                    return HostName;
                }

                return DeviceId;
            }
        }

        public List<Camera> Cameras
        {
            get { return cameras; }
        }

        public OscarDvr OscarDvr
        {
            get { return oscarDvr; }
        }

        /// <summary>
        /// Returns the first camera whose Id matches exactly, or null if none does.
        /// </summary>
        public Camera GetCamera(string cameraId)
        {
            foreach (Camera camera in cameras)
            {
                if (camera.Id == cameraId)
                {
                    return camera;
                }
            }

            return null;
        }

        protected override void OnDisposeManagedResources()
        {
            oscarDvr.Dispose();
        }

        /// <summary>
        /// The list is cleared only after RefreshDvrInfo completes. If that call throws, the old
        /// cameras remain and the exception propagates unchanged.
        /// </summary>
        public async Task Refresh()
        {
            try
            {
                await oscarDvr.RefreshDvrInfo();

                cameras.Clear();
                foreach (CameraInfo info in oscarDvr.GetCameraInfo())
                {
                    cameras.Add(new Camera(info));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class DvrManager : DisposableBase
    {
        readonly OscarContext oscarContext;
        readonly Dictionary<int, Dvr> dvrs;
        int nextId;

        public DvrManager(OscarContext oscarContext)
        {
            this.oscarContext = oscarContext;
            nextId = 1;
            dvrs = new Dictionary<int, Dvr>();
        }

        public async Task<int> AddDvr(string hostname, string username, string password, int httpPort,
            int httpsPort)
        {
            // The id is taken before the await, so a failed connection uses up its number and ids
            // need not be contiguous.
            int dvrId = nextId++;
            Dvr oedvr = new Dvr(await oscarContext.StartConnectDvr(hostname, username, password, httpPort, httpsPort));
            dvrs.Add(dvrId, oedvr);
            return dvrId;
        }

        public async Task<int> AddCloudDvr(string cloudUrl, string stunServer, string companyId, string userName, string password, string deviceId)
        {
            int dvrId = nextId++;
            Dvr oedvr = new Dvr(await oscarContext.StartConnectCloudDvr(cloudUrl, stunServer, companyId, userName, password, deviceId));
            dvrs.Add(dvrId, oedvr);
            return dvrId;
        }

        /// <summary>
        /// Disposes each Dvr but leaves them in the dictionary.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            foreach (var oedvr in dvrs)
            {
                oedvr.Value.Dispose();
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Dvr GetDvr(int id)
        {
            if (dvrs.ContainsKey(id))
            {
                return dvrs[id];
            }

            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<int, Dvr> GetAllDvrs()
        {
            return dvrs;
        }
    }
}
