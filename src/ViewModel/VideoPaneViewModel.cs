/*
 * Tracks which recorder and camera one pane shows and owns that pane's stream: setting a different
 * camera or stream type disposes the old stream, creates a new one and copies the camera's audio
 * flag onto it. The new stream reaches the shared player only when AddStream is called.
 */
using OscarDotNet;
using FenneDex.Model;

using OscarDotNet.ApiDefs;

namespace FenneDex.ViewModel
{
    public class VideoPaneViewModel
    {
        private readonly OscarPlayer oscarPlayer;

        public VideoPaneViewModel(OscarPlayer oscarPlayer, OscarStreamType type)
        {
            this.oscarPlayer = oscarPlayer;
            streamType = type;
        }

        public VideoStream VideoStream { get; set; }

        private Dvr dvr;
        private string cameraId;
        private OscarStreamType streamType;

        public bool SetCamera(Dvr dvr, string cameraId)
        {
            // Returns false for the same recorder and camera, so callers neither notify nor add a
            // duplicate stream.
            if (this.dvr == dvr && cameraId == this.cameraId)
                return false;
            this.dvr = dvr;
            this.cameraId = cameraId;
            UpdateStream();
            return true;
        }

        public string CameraId
        {
            get { return cameraId; }
        }

        public Dvr Dvr
        {
            get { return dvr; }
        }

        public void UpdateState()
        {
            if (VideoStream != null)
            {
                var camera = dvr.GetCamera(cameraId);
                VideoStream.AudioEnabled = camera.AudioEnabled;
            }
        }

        private void UpdateStream()
        {
            if (VideoStream != null)
            {
                oscarPlayer.RemoveStream(VideoStream);
                VideoStream.Dispose();
            }
            // The old stream is removed from the player and disposed first; the new one is not
            // added until AddStream.
            VideoStream = dvr.OscarDvr.CreateStream(cameraId, streamType);
            UpdateState();
        }

        public void AddStream()
        {
            oscarPlayer.AddStream(VideoStream);
        }

        public bool SetStreamType(OscarStreamType type)
        {
            if (type == streamType)
                return false;

            streamType = type;
            UpdateStream();
            return true;
        }
    }
}
