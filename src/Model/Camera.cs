/*
 * Wraps a camera record from the DVR library as a read-only model: every property except one
 * forwards straight to the stored record, so values reflect that record when read. AudioEnabled is
 * the only state the wrapper owns, and panes read it to decide whether a stream's audio plays.
 */
using System.Collections.Generic;
using OscarDotNet;
using OscarDotNet.ApiDefs;

namespace FenneDex.Model
{
    public class Camera
    {
        private readonly CameraInfo cameraInfo;

        public Camera(CameraInfo cameraInfo)
        {
            this.cameraInfo = cameraInfo;
        }

        public string Id { get { return cameraInfo.Id; } }

        public string Name { get { return cameraInfo.Name; } }

        public string IpAddress { get { return cameraInfo.IpAddress; } }

        public string Manufacturer { get { return cameraInfo.Manufacturer; } }

        public string Model { get { return cameraInfo.Model; } }

        public List<StreamDefinitions> Streams { get { return cameraInfo.Streams; } }

        public bool Audio { get { return cameraInfo.Audio; } }

        public string AccessUrl { get { return cameraInfo.AccessUrl; } }

        public bool PtzEnabled {get {return cameraInfo.PtzEnabled; } }

        public bool AfzEnabled {get {return cameraInfo.AfzEnabled; } }

        public bool FocusEnabled {get {return cameraInfo.FocusEnabled; } }

        public bool HiddenEnabled { get { return cameraInfo.HiddenEnabled; } }
        public bool MotionDetection {get {return cameraInfo.MotionDetection; } }

        public string Protocol {get {return cameraInfo.Protocol; } }

        public string Status {get {return cameraInfo.Status; } }

        public int IntegrationId {get {return cameraInfo.IntegrationId; } }

        /// <summary>
        /// Set by this application rather than read from the record, and false until set;
        /// VideoPaneViewModel.UpdateState copies it onto the pane's stream.
        /// </summary>
        public bool AudioEnabled { get; set; }


    }
}
