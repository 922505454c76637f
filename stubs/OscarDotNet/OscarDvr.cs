// Stand-in for the recorder SDK (OscarDotNet), which can't be had: see README. A recorder and its
// cameras come from the recorders file; there is no camera to move and no video to stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using OscarDotNet.ApiDefs;

namespace OscarDotNet
{
    public class OscarDvr : DisposableBase
    {
        readonly Func<XElement, bool> match;
        List<CameraInfo> cameras;

        internal OscarDvr(XElement recorder, Func<XElement, bool> match)
        {
            this.match = match;
            HostName = (string)recorder.Attribute("HostName");
            UserName = (string)recorder.Attribute("UserName");
            Password = (string)recorder.Attribute("Password");
            DeviceId = (string)recorder.Attribute("DeviceId");
            cameras = ReadCameras(recorder);
            IsConnected = true;
        }

        public bool IsConnected { get; private set; }

        public string HostName { get; }

        public string UserName { get; }

        public string Password { get; }

        public string DeviceId { get; }

        public List<CameraInfo> GetCameraInfo()
        {
            return cameras;
        }

        /// <summary>
        /// Reads the recorder's cameras from the file again.
        /// </summary>
        public Task RefreshDvrInfo()
        {
            return Task.Run(() =>
            {
                XElement recorder = Recorders.Find(match) ?? throw new InvalidOperationException("The recorder " + HostName + " is no longer listed.");
                cameras = ReadCameras(recorder);
            });
        }

        public VideoStream CreateStream(string cameraId, OscarStreamType streamType)
        {
            if (!cameras.Exists(c => c.Id == cameraId))
            {
                throw new ArgumentException("The recorder " + HostName + " has no camera " + cameraId + ".");
            }
            return new VideoStream();
        }

        public void PanTilt(string cameraId, double pan, double tilt)
        {
        }

        public void Zoom(string cameraId, double speed)
        {
        }

        protected override void OnDisposeManagedResources()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Each attribute of a Camera element sets the CameraInfo property of that name.
        /// </summary>
        static List<CameraInfo> ReadCameras(XElement recorder)
        {
            return recorder.Elements("Camera").Select(element =>
            {
                var info = new CameraInfo();
                foreach (XAttribute attribute in element.Attributes())
                {
                    PropertyInfo property = typeof(CameraInfo).GetProperty(attribute.Name.LocalName);
                    property?.SetValue(info, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                return info;
            }).ToList();
        }
    }

    public class CameraInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public bool Audio { get; set; }
        public string AccessUrl { get; set; }
        public bool PtzEnabled { get; set; }
        public bool AfzEnabled { get; set; }
        public bool FocusEnabled { get; set; }
        public bool HiddenEnabled { get; set; }
        public bool MotionDetection { get; set; }
        public string Protocol { get; set; }
        public string Status { get; set; }
        public int IntegrationId { get; set; }
        public List<StreamDefinitions> Streams { get; set; } = new List<StreamDefinitions>();
    }

    public class StreamDefinitions
    {
    }

    public class VideoStream : DisposableBase
    {
        public bool AudioEnabled { get; set; }
    }
}
