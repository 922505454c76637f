// Stand-in for the recorder SDK (OscarDotNet), which can't be had: see README. The player keeps
// the playback clock but decodes nothing, and the render surface draws nothing.
using System;
using System.Diagnostics;
using System.Windows;
using OscarDotNet.ApiDefs;

namespace OscarDotNet
{
    public class OscarPlayer : DisposableBase
    {
        /// <summary>
        /// Real time since position was last set; it runs only while playing.
        /// </summary>
        readonly Stopwatch clock = new Stopwatch();
        DateTime position;
        double speed = 1.0;

        public bool Started { get; private set; }

        public void StartLive()
        {
            Started = true;
        }

        public void StartRecorded(DateTime utcTime)
        {
            Started = true;
            position = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
            clock.Restart();
        }

        /// <summary>
        /// A negative speed plays backwards.
        /// </summary>
        public void SetSpeed(double speed)
        {
            Settle(clock.IsRunning);
            this.speed = speed;
        }

        public void Pause()
        {
            Settle(false);
        }

        public void Resume()
        {
            clock.Start();
        }

        /// <summary>
        /// The recorded start time moved on by the real time played, times the speed in force.
        /// </summary>
        public DateTime GetPlaybackTime()
        {
            return position + TimeSpan.FromTicks((long)(clock.Elapsed.Ticks * speed));
        }

        public void AddStream(VideoStream stream)
        {
        }

        public void RemoveStream(VideoStream stream)
        {
        }

        protected override void OnDisposeManagedResources()
        {
            clock.Stop();
        }

        void Settle(bool play)
        {
            position = GetPlaybackTime();
            clock.Reset();
            if (play)
            {
                clock.Start();
            }
        }
    }

    public class RenderSurface : DisposableBase
    {
        public RenderPane CreateRenderPane()
        {
            return new RenderPane();
        }

        public void Render()
        {
        }

        public void LockRenderSurface()
        {
        }

        public void UnlockRenderSurface()
        {
        }

        public void ResizeRenderSurface(int width, int height)
        {
        }
    }

    public class RenderPane : DisposableBase
    {
        public Rect PaneRect { get; private set; }

        public void MoveRenderPane(RECT rect)
        {
            PaneRect = new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
        }

        public void AttachStream(VideoStream videoStream)
        {
        }

        public void DetachPane()
        {
        }
    }
}
