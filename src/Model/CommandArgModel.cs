/*
 * Property bag of start-up options that MainWindow reads when it loads: connection details,
 * auto-connect, the camera to show, the playback start and stop times, and whether to stay in live
 * view.
 */
using System;
using System.Windows;

namespace FenneDex.Model
{
    public partial class CommandArgModel
    {
        public  string[] CommandArg { get; set; }
        public bool AutoStart { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool Export { get; set; }

        /// <summary>
        /// MainWindow treats 0 as "no camera" and shows the startup live quad instead.
        /// </summary>
        public int CameraId { get; set; }
        public DateTime PlaybackTime { get; set; }
        public DateTime PlaybackStopTime { get; set; }
        public string ExportFolder { get; set; }

         public bool ViewLive { get; set; }

        public Window Window { get; set; }

    }
}
