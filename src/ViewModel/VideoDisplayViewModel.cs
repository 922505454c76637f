/*
 * Holds one player from the video library and a grid of panes, each carrying one camera stream on
 * that player. Changing the row or column count discards the player and all streams and builds
 * empty panes; cameras are then placed into panes by index or round-robin, and each newly set
 * stream is announced through ModelChanged before it is added to the player. Playback calls pass
 * straight to the player, with speed signed by the stored direction.
 */
using System;
using System.Collections.Generic;

using OscarDotNet;
using FenneDex.Model;

using OscarDotNet.ApiDefs;

namespace FenneDex.ViewModel
{
    public class VideoDisplayViewModel : ViewModelBase
    {
        public OscarPlayer OscarPlayer { get; private set; }
        public OscarContext OscarContext { get; private set; }
        #region Bindable Properties

        public event EventHandler ModelChanged;

        private OscarStreamType streamType;

        public int RowCount
        {
            get
            {
                return rowCount;
            }
            // Each setter rebuilds the panes, so setting rows then columns builds twice; in the
            // constructor the first pass has zero columns and so no panes.
            set
            {
                rowCount = value;
                CreatePanes();
            }
        }
        public int ColumnCount
        {
            get
            {
                return columnCount;
            }
            set
            {
                columnCount = value;
                CreatePanes();
            }
        }

        public OscarStreamType StreamType
        {
            get
            {
                return streamType;
            }
            set
            {
                streamType = value;

                // Only panes holding a camera are switched, and only a pane whose type changed gets
                // a new stream.
                for (var i = 0; i < this.PaneCount(); i++)
                {
                    if (null != panes[i].CameraId && panes[i].SetStreamType(streamType))
                    {
                        NotifyModelChanged();
                        panes[i].AddStream();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Round-robin cursor for calls without a pane index; it wraps to 0 once it reaches
        /// PaneCount.
        /// </summary>
        private int nextPane = 0;
        private int rowCount;
        private int columnCount;
        private readonly List<VideoPaneViewModel> panes = new List<VideoPaneViewModel>();
        /// <summary>
        /// 1 forward, -1 backward; it signs the speed only at the next SetPlaybackSpeed call.
        /// </summary>
        private int playbackDirectionValue = 1;

        public VideoDisplayViewModel(OscarContext oscarContext, int rows, int cols, OscarStreamType streamType)
        {
            this.OscarContext = oscarContext;
            this.streamType = streamType;
            // A player must exist before RowCount is set, because CreatePanes disposes the current
            // one.
            OscarPlayer = oscarContext.CreatePlayer();
            RowCount = rows;
            ColumnCount = cols;

            nextPane = 0;
        }

        public int PaneCount()
        {
            return RowCount * ColumnCount;
        }

        #region Internal Functions

        /// <summary>
        /// Disposes the panes' streams and the current player and builds a new one, which drops
        /// every stream and camera; panes start empty.
        /// </summary>
        private void CreatePanes()
        {
            panes.ForEach(pane => pane.VideoStream?.Dispose());
            OscarPlayer.Dispose();
            OscarPlayer = OscarContext.CreatePlayer();
            nextPane = 0;
            panes.Clear();
            for (var i = 0; i < PaneCount(); i++)
            {
                panes.Add(new VideoPaneViewModel(OscarPlayer, streamType));
            }
        }

        #endregion

        public void ShowCameraLive(Dvr dvr, string cameraId, int paneIndex = -1 )
        {
            // In a 2x2 grid, an explicit index 2 moves the cursor to 3; the next call without one
            // uses pane 3 and the one after wraps to 0. An index at or past PaneCount throws.
            if (nextPane >= PaneCount()) nextPane = 0;
            if (paneIndex < 0)
                paneIndex = nextPane++;
            else
                nextPane = paneIndex + 1;

            if (panes[paneIndex].SetCamera(dvr, cameraId))
            {
                // Listeners are told before the stream is added to the player.
                NotifyModelChanged();
                panes[paneIndex].AddStream();
            }
            
            // Live playback starts with the first camera shown and is not started again while
            // Started stays true.
            if (!OscarPlayer.Started) OscarPlayer.StartLive();
        }

        //playback
        public void SetPlaybackCamera(Dvr dvr, string cameraId)
        {
            // The cursor advances after use, so with the single playback pane every call uses pane
            // 0.
            int paneIndex = nextPane++;
            if (nextPane >= PaneCount()) nextPane = 0;
            if (panes[paneIndex].SetCamera(dvr, cameraId))
            {
                NotifyModelChanged();
                panes[paneIndex].AddStream();
            }
        }

        public void StartRecorded(DateTime startTime)
        {
            OscarPlayer.StartRecorded(startTime);
        }

        public void SetPlaybackSpeed(double speed)
        {
            OscarPlayer.SetSpeed(speed*playbackDirectionValue);
        }

        public void SetPlaybackDirection(bool isForward)
        {
            if (isForward)
                playbackDirectionValue = 1;
            else
                playbackDirectionValue = -1;
        }

        public DateTime GetCurrentPlaybackTime()
        {
            return OscarPlayer.GetPlaybackTime();
        }

        public void Pause()
        {
            OscarPlayer.Pause();
        }

        public void Resume()
        {
            OscarPlayer.Resume();
        }

        public void SetAudio(string cameraId, bool enable)
        {
            var pane = panes.Find(f => f.CameraId == cameraId);
            // Only the first pane showing the camera is changed; an unknown camera id changes
            // nothing.
            if (pane == null) return;
            pane.VideoStream.AudioEnabled = enable;
        }

        public VideoStream GetStreamInPane(int pane)
        {
            // Out-of-range indexes return null instead of throwing.
            if (pane < 0 || pane >= panes.Count) return null;
            return panes[pane].VideoStream;
        }

        public VideoPaneViewModel GetPane(int pane)
        {
            if(pane < 0 || pane >= panes.Count)
            {
                return null;
            }
            return panes[pane];
        }

        public void UpdateState()
        {
            foreach (var pane in panes)
            {
                pane.UpdateState();
            }
        }

        private void NotifyModelChanged()
        {
            if (ModelChanged != null) ModelChanged(this, EventArgs.Empty);
        }
    }

}
