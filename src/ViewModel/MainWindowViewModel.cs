/*
 * Drives the main window: it starts the video library's context on its own thread, connects to one
 * recorder at a time, and feeds two display models that share that context, a live grid and a
 * single-pane playback view. Connecting fills the camera list; choosing a camera puts it into a
 * live pane and, if the first live slot holds a pan-tilt camera, hands that camera to the PTZ
 * controller. Playback takes a camera, start time, speed index and direction, while a 200 ms timer
 * reads the player's clock for the on-screen time and an optional auto-stop. Disposal stops the
 * context thread before the manager and displays are released.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using OscarDotNet;
using OscarDotNet.ApiDefs;

using FenneDex.Model;
using FenneDex.View;
using FenneDex.WebApi;


namespace FenneDex.ViewModel
{
    class MainWindowViewModel: ViewModelBase
    {
        public int CurrentDvrId { get; set; }
        public OscarContext OscarContext { get; private set; }
        public DvrManager DvrManager { get; private set; }
        public ConnectionSettingsViewModel connectionSettings { get; private set; }
        public CameraListViewModel CameraList { get; private set; }
        public VideoDisplayViewModel VideoDisplay { get; private set; }
        public VideoDisplayViewModel VideoPlaybackDisplay { get; private set; }
        /// <summary>
        /// Speed choices indexed by position: PlaybackSpeed and the direction commands pass an
        /// index into this list, not a multiplier.
        /// </summary>
        public List<PlaybackSpeedItem> PlaybackSpeedItems { get; private set; }
        public List<GridItem> GridItems { get; private set; }
        /// <summary>
        /// The playback display is a fixed single pane.
        /// </summary>
        private const int PlaybackRows = 1;
        private const int PlaybackCols = 1;
        public CameraItem  VideoPlaybackCamera { get; private set; }
        /// <summary>
        /// Sixteen slots match the largest grid, 4 by 4; liveCameras is indexed by pane.
        /// </summary>
        private const int maxLiveChannels = 16;
        public CameraItem [] liveCameras { get; private set; }
        readonly Thread oscarThread;
        private DispatcherTimer playbackOsdTimer;
        /// <summary>
        /// When autoStop is set, the OSD timer pauses playback once the player clock reaches this
        /// local time, compared in UTC.
        /// </summary>
        private DateTime autoStopTime;
        private bool autoStop;

        private PtzWindowViewModel ptzWindowViewModel;

        private DateTime playbackTime;
        private bool playbackEnabled;
        private bool playbackControlsEnabled;
        private bool isConnected;
        private int playbackSpeed;
        private string playbackTimeOsd;
        private GridItem selectedGrid;
        private bool ptzEnabled;
        private string connectionStatus;
        #region Bindable Properties

        public DateTime PlaybackTime
        {
            get
            {
                return this.playbackTime;
            }

            set
            {
                this.UpdateProperty( ref playbackTime, value);
            }
        }

        public bool PlaybackEnabled
        {
            get
            {
                return this.playbackEnabled;
            }

            set
            {
                this.UpdateProperty(ref playbackEnabled, value);
            }
        }

        public bool PlaybackControlsEnabled
        {
            get
            {
                return this.playbackControlsEnabled;
            }

            set
            {
                this.UpdateProperty(ref playbackControlsEnabled, value);
            }
        }
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }

            set
            {
                this.UpdateProperty(ref isConnected, value);
            }
        }
        public int PlaybackSpeed
        {
            get
            {
                return this.playbackSpeed;
            }
            set
            {
                // The player speed changes before the field is stored, and the returned label is
                // not used here. The value is an index into PlaybackSpeedItems, so anything
                // outside 0 to 12 throws.
                SetPlaySpeed(value);
                this.UpdateProperty(ref playbackSpeed, value);
            }
        }
        public string PlaybackTimeOsd
        {
            get
            {
                return this.playbackTimeOsd;
            }
            private  set
            {
                this.UpdateProperty(ref playbackTimeOsd, value);
            }
        }
        public GridItem SelectedGrid
        {
            get
            {
                return this.selectedGrid;
            }
            set
            {
                this.UpdateProperty(ref selectedGrid, value);
            }
        }
        public bool PtzEnabled
        {
            get
            {
                return this.ptzEnabled;
            }
            set
            {
                this.UpdateProperty(ref ptzEnabled, value);
            }
        }
        public string ConnectionStatus
        {
            get
            {
                return this.connectionStatus;
            }
            set
            {
                this.UpdateProperty(ref connectionStatus, value);
            }
        }
        #endregion



        public MainWindowViewModel()
        {
            playbackOsdTimer = new DispatcherTimer();
            ptzWindowViewModel = new PtzWindowViewModel();

            PlaybackEnabled = false;
            IsConnected = false;

            OscarContext = new OscarContext();

            // OscarContext.Run occupies this thread until Stop is called; StopOscar joins it.
            oscarThread = new Thread(OscarContext.Run);
            oscarThread.Name = "Oscar Thread";
            oscarThread.Start();

            DvrManager = new DvrManager(OscarContext);

            GridItems = new List<GridItem>();
            // Grids range from one main-stream pane to sixteen sub-stream panes; Rows times Cols
            // gives the pane count, e.g. Quad has 4.
            GridItems.AddRange(new List<GridItem>()
                {
                    new GridItem() {Name = "Single", Cols=1, Rows=1, StreamType=OscarStreamType.Main},
                    new GridItem() {Name = "Quad", Cols=2, Rows=2, StreamType=OscarStreamType.Sub},
                    new GridItem() {Name = "Nine", Cols=3, Rows=3, StreamType=OscarStreamType.Sub},
                    new GridItem() {Name = "Sixteen", Cols=4, Rows=4, StreamType=OscarStreamType.Sub}
                });
            // Must be set before the displays are built, because the live display takes its row
            // and column counts from it.
            SelectedGrid = GridItems[0];

            connectionSettings = new ConnectionSettingsViewModel();
            CameraList = new CameraListViewModel();
            VideoDisplay = new VideoDisplayViewModel(OscarContext, SelectedGrid.Rows, SelectedGrid.Cols, OscarStreamType.Main);
            VideoPlaybackDisplay = new VideoDisplayViewModel(OscarContext, PlaybackRows, PlaybackCols, OscarStreamType.Play);
            CameraList.CameraStateChanged += this.OnCameraStateChanged;
            PlaybackSpeedItems = new List<PlaybackSpeedItem>();
            PlaybackSpeedItems.AddRange(new List<PlaybackSpeedItem>()
            {
                    new PlaybackSpeedItem() { Name = "1/64X", Value = 0.015625 },
                    new PlaybackSpeedItem() { Name = "1/32X", Value = 0.03125 },
                    new PlaybackSpeedItem() { Name = "1/16X", Value = 0.0625 },
                    new PlaybackSpeedItem() { Name = "1/8X", Value = 0.125 },
                    new PlaybackSpeedItem() { Name = "1/4X", Value = 0.25 },
                    new PlaybackSpeedItem() { Name = "1/2X", Value = 0.5 },
                    new PlaybackSpeedItem() { Name = "1X", Value = 1.0 },
                    new PlaybackSpeedItem() { Name = "2X", Value = 2.0 },
                    new PlaybackSpeedItem() { Name = "4X", Value = 4.0 },
                    new PlaybackSpeedItem() { Name = "8X", Value = 8.0 },
                    new PlaybackSpeedItem() { Name = "16X", Value = 16.0 },
                    new PlaybackSpeedItem() { Name = "32X", Value = 32.0 },
                    new PlaybackSpeedItem() { Name = "64X", Value = 64.0 },
            });
            PlaybackTime = DateTime.Now;
            // Must run after VideoPlaybackDisplay and PlaybackSpeedItems exist, since the setter
            // calls SetPlaySpeed; index 6 selects 1X, value 1.0.
            PlaybackSpeed = 6;

            playbackOsdTimer.Tick += new EventHandler(playbackOsdTimer_Tick);
            // 200 ms, so the OSD clock refreshes five times a second while playback runs.
            playbackOsdTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);

            liveCameras = new CameraItem [maxLiveChannels];
        }

        /// <summary>
        /// Returns the new recorder id, also kept in CurrentDvrId, which every later camera and
        /// playback call uses. If an await throws, the exception reaches the caller with
        /// IsConnected still false and ConnectionStatus left at its last message.
        /// </summary>
        public async Task<int> AddDvr()
        {
            ConnectionStatus = "Initializing connection to " + connectionSettings.Host.Trim();
            // A host that parses as an IP address is added directly with its ports; any other host
            // text goes through the cloud path, where GetDeviceLoginInfo is asked with that text
            // and its TenantId feeds AddCloudDvr.
            if (System.Net.IPAddress.TryParse(connectionSettings.Host.Trim(), out _))
            {
                CurrentDvrId = await DvrManager.AddDvr(connectionSettings.Host.Trim(), connectionSettings.UserName.Trim(), connectionSettings.Password, connectionSettings.HttpPort, connectionSettings.HttpsPort);
            }
            else
            {
                var deviceLoginInfo = await WebApiMethods.GetDeviceLoginInfo(connectionSettings.CloudUrl.Trim(), connectionSettings.UserName.Trim(), connectionSettings.Password, connectionSettings.Host.Trim());
                CurrentDvrId = await DvrManager.AddCloudDvr(connectionSettings.CloudUrl.Trim(), connectionSettings.StunServer.Trim(), deviceLoginInfo.TenantId, connectionSettings.UserName.Trim(), connectionSettings.Password, connectionSettings.Host.Trim());
            }
            ConnectionStatus = "Retrieving recorder information.";
            Dvr dvr = DvrManager.GetDvr(CurrentDvrId);
            CameraList.SetCameras(dvr.Cameras);
            IsConnected = true;
            ConnectionStatus = "Connection successful.";
            return CurrentDvrId;
        }

        public void ShowCameraLive(CameraItem item, int paneIndex=-1)
        {
            // With no index the camera is recorded in slot 0, while VideoDisplay chooses the pane
            // itself in that case.
            if (paneIndex < 0)
                liveCameras[0] = item;
            else
                liveCameras[paneIndex] = item;
            VideoDisplay.ShowCameraLive(DvrManager.GetDvr(CurrentDvrId), item.Camera.Id, paneIndex);
            // Only the camera in slot 0 decides whether PTZ is enabled and which camera the
            // controller drives; PtzEnabled keeps its previous value while slot 0 is empty.
            if (liveCameras[0] != null)
            {
                PtzEnabled = liveCameras[0].Camera.PtzEnabled;
                if(PtzEnabled)
                {
                    ptzWindowViewModel.setPtzCamera(DvrManager.GetDvr(CurrentDvrId).OscarDvr, liveCameras[0].Id);
                }
            }

        }
        private ICommand showPtzController;
        public ICommand ShowPtzController
        {
            get
            {
                return this.showPtzController ?? (this.showPtzController = new RelayCommand(param =>
                {
                    ptzWindowViewModel.ShowPtzController();
                }));
            }
        }

        private ICommand stopCommand;
        public ICommand StopCommand
        {
            get
            {
                return this.stopCommand ?? (this.stopCommand = new RelayCommand(param =>
                {
                    PausePlayback();
                }));
            }
        }

        private ICommand playDirectionCommand;
        public ICommand PlayDirectionCommand
        {
            get
            {
                return this.playDirectionCommand ?? (this.playDirectionCommand = new RelayCommand(param =>
                {
                    // The parameter is read as a bool, true meaning forward, and the current
                    // PlaybackSpeed index is applied again in that direction.
                    SetPlayDirection(Convert.ToBoolean(param), PlaybackSpeed);
                }));
            }
        }

        private ICommand playFastDirectionCommand;
        public ICommand PlayFastDirectionCommand
        {
            get
            {
                return this.playFastDirectionCommand ?? (this.playFastDirectionCommand = new RelayCommand(param =>
                {
                    // Index 12 is the 64X entry, the fastest in the list.
                    SetPlayDirection(Convert.ToBoolean(param), 12);
                }));
            }
        }

        #region "Main Window Utility Functions"
        public void ChangeGridDisplay()
        {
            // VideoDisplay rebuilds all its panes on each of these setters, so the cameras shown
            // are dropped.
            if (null != VideoDisplay)
            {
                VideoDisplay.RowCount = SelectedGrid.Rows;
                VideoDisplay.ColumnCount = SelectedGrid.Cols;
                VideoDisplay.StreamType = selectedGrid.StreamType;
            }
        }
        internal void ShowStartupLiveQuad()
        {
            SelectedGrid = GridItems[1];
            // Fills panes 0, 1, 2 and on with the list's first cameras, stopping at the grid's
            // CameraCount or at the end of the list.
            for (var i = 0; i < CameraList.Items.Count; i++)
            {
                if (i >= SelectedGrid.CameraCount)
                    break;

                ShowCameraLive(CameraList.Items[i], i);
            }
        }
        #endregion

        // playback functions
        public void SetPlaybackCamera(CameraItem item)
        {
            VideoPlaybackCamera = item;
            VideoPlaybackDisplay.SetPlaybackCamera(DvrManager.GetDvr(CurrentDvrId), item.Camera.Id);
        }

        public void Play(DateTime startTime)
        {
            // With no camera chosen, the first non-null live slot is used; if there is none,
            // playback starts without a camera.
            if(VideoPlaybackCamera == null)
            {
                CameraItem camera = Array.Find(liveCameras, f => f != null);
                if (camera != null)
                {
                    SetPlaybackCamera(camera);
                }
            }

            // Keeps the date already in PlaybackTime and takes only the time of day from
            // startTime: 08:00 on some day with startTime 14:30 gives 14:30 on that day. The
            // player is given UTC.
            PlaybackTime = PlaybackTime.Date + startTime.TimeOfDay;
            VideoPlaybackDisplay.StartRecorded(PlaybackTime.ToUniversalTime());
            VideoPlaybackDisplay.Resume();
            PlaybackControlsEnabled = true;
            // Starting playback cancels any pending auto-stop, so SetAutoStopPlayback only takes
            // effect when called after Play.
            autoStop = false;
            if (false == playbackOsdTimer.IsEnabled)
            {
                playbackOsdTimer.Start();
            }
        }

        public  string SetPlaySpeed(int speed)
        {
            // The direction factor already stored in the display is applied to this value; an
            // index outside the list throws ArgumentOutOfRangeException.
            VideoPlaybackDisplay.SetPlaybackSpeed(PlaybackSpeedItems[speed].Value);
            return PlaybackSpeedItems[speed].Name;
        }

        public void SetPlayDirection(bool isForward, int speed)
        {
            // Direction is set before speed because the display multiplies the speed by the stored
            // direction when SetPlaybackSpeed runs; backward at 2X sends -2.0.
            VideoPlaybackDisplay.SetPlaybackDirection(isForward);
            VideoPlaybackDisplay.SetPlaybackSpeed(PlaybackSpeedItems[speed].Value);
            VideoPlaybackDisplay.Resume();
            autoStop = false;
            if (false == playbackOsdTimer.IsEnabled)
            {
                playbackOsdTimer.Start();
            }
        }

        public void PauseLive()
        {
            VideoDisplay.Pause();
        }

        public void ResumeLive()
        {
            VideoDisplay.Resume();
        }

        public  void PausePlayback()
        {
            VideoPlaybackDisplay.Pause();
            playbackOsdTimer.Stop();
            autoStop = false;
        }

        public void StopOscar()
        {
            // The null check makes repeated calls do nothing; Join waits for Run to return so the
            // context thread has finished before disposal goes on.
            if (null != OscarContext)
            {
                OscarContext.Stop();
                OscarContext = null;
                oscarThread.Join();
            }
        }

        /// <summary>
        /// A later Play, direction change or pause clears autoStop again.
        /// </summary>
        public void SetAutoStopPlayback(DateTime stopTime)
        {
            autoStopTime = stopTime;
            autoStop = true;
        }

        private void playbackOsdTimer_Tick(object sender, EventArgs e)
        {
            // Player time is UTC here and is shown as local 12-hour time, e.g. 14:05:09 local
            // shows 02:05:09 PM.
            DateTime currentPlaybackTime = VideoPlaybackDisplay.GetCurrentPlaybackTime();
            currentPlaybackTime = currentPlaybackTime.ToLocalTime();

            PlaybackTimeOsd = currentPlaybackTime.ToString("hh:mm:ss tt");
            // The stop time is converted to UTC to compare with the raw player time; once the
            // player reaches or passes it, playback pauses once and auto-stop is cleared.
            if (autoStop)
                if (DateTime.Compare(autoStopTime.ToUniversalTime(), VideoPlaybackDisplay.GetCurrentPlaybackTime()) <= 0)
                {
                    PausePlayback();
                    autoStop = false;
                }
        }


        #region IDisposable Support
        protected override void OnDisposeManagedResources()
        {
            // Handlers are unhooked first so no camera change or timer tick reaches displays being
            // disposed.
            CameraList.CameraStateChanged -= this.OnCameraStateChanged;
            playbackOsdTimer.Tick -= new EventHandler(playbackOsdTimer_Tick);

            // The context thread is stopped and joined before the manager and displays are
            // disposed.
            StopOscar();

            DvrManager.Dispose();
            VideoDisplay.Dispose();
            if(null != VideoPlaybackDisplay)
            {
                VideoPlaybackDisplay.Dispose();
            }
        }
        #endregion

        private void OnCameraStateChanged(object sender, EventArgs args)
        {
            // A camera change only refreshes each pane's audio flag from the camera model.
            VideoDisplay.UpdateState();
            if (null != VideoPlaybackDisplay)
            {
                VideoPlaybackDisplay.UpdateState();
            }
        }

    }

    /// <summary>
    /// Value is the multiplier given to the player; Name is the label SetPlaySpeed returns.
    /// </summary>
    public class PlaybackSpeedItem
    {
        public double Value;
        public string Name;
    }

}
