/*
 * Backs the pan-tilt-zoom window: its button commands start continuous pan, tilt or zoom on the
 * camera given by setPtzCamera, and stop commands send zero velocity. A 250 ms timer resends the
 * current nonzero velocities, scaled by PtzSpeed, until a stop arrives. The window is created on
 * first show, placed at the main window's bottom-right corner, and dropped when closed so the next
 * show builds a new one.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using FenneDex.Model;
using FenneDex.View;

using OscarDotNet;

namespace FenneDex.ViewModel
{
    class PtzWindowViewModel : ViewModelBase
    {
        PtzWindow ptzWindow;
        OscarDvr oscarDvr;
        string cameraId;

        private double continuousPan = 0.0;
        private double continuousTilt = 0.0;
        private double continuousZoom = 0.0;

        /// <summary>
        /// Shared by pan-tilt and zoom; either stop command stops it for both, so a zoom held
        /// during a pan is no longer resent once the pan ends.
        /// </summary>
        DispatcherTimer continuousPtzTimer = new DispatcherTimer();
        private double ptzSpeed;

        public PtzWindowViewModel()
        {
            continuousPtzTimer.Tick += new EventHandler(continuousPtzTimer_Tick);
            continuousPtzTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            PtzSpeed = 0.5;
        }


        #region IDisposable Support
        protected override void OnDisposeManagedResources()
        {
            continuousPtzTimer.Tick -= new EventHandler(continuousPtzTimer_Tick);
            continuousPtzTimer.Stop();
        }
        #endregion

        /// <summary>
        /// Must be called before any command, since every pan, tilt and zoom call goes to the
        /// stored recorder and camera id.
        /// </summary>
        public void setPtzCamera (OscarDvr oscarDvr, string cameraId)
        {
            this.oscarDvr = oscarDvr;
            this.cameraId = cameraId;
        }

        public void ShowPtzController()
        {
            if (null == ptzWindow)
            {
                ptzWindow = new PtzWindow();
                ptzWindow.Closed += this.ptzWindow_Closed;
                ptzWindow.DataContext = this;
            }

            Window parent = Application.Current.MainWindow;
            ptzWindow.Owner = parent;
            // Aligns the window's bottom-right corner with the main window's: a parent at Left 100
            // with Width 1200 and a 300-wide PTZ window gives Left 1000.
            ptzWindow.Left = parent.Left + parent.Width - ptzWindow.Width;
            ptzWindow.Top = parent.Top + parent.Height - ptzWindow.Height;
            ptzWindow.Show();
            ptzWindow.Focus();
        }

        private void ptzWindow_Closed(object sender, EventArgs e)
        {
            ptzWindow.Closed -= this.ptzWindow_Closed;
            // A closed WPF window cannot be shown again, so the reference is dropped and
            // ShowPtzController builds a new one.
            ptzWindow = null;
        }

        public double PtzSpeed
        { 
            get
            {
                return this.ptzSpeed;
            }
            set
            {
                this.UpdateProperty(ref ptzSpeed, value);
            }
        
        }

        public void PanTilt(String panTilt)
        {
            // The parameter is pan and tilt joined by a colon, each parsed with the current
            // culture: "1:-1" at PtzSpeed 0.5 sends pan 0.5 and tilt -0.5.
            continuousPan = Convert.ToDouble(panTilt.Split(':')[0]);
            continuousTilt = Convert.ToDouble(panTilt.Split(':')[1]);
            
            if ((continuousPan != 0) || (continuousTilt !=0 ))
            {
                oscarDvr.PanTilt(cameraId, continuousPan * PtzSpeed, continuousTilt * PtzSpeed);
            }
            
            // The timer starts even for "0:0", in which case its ticks send nothing for pan and
            // tilt.
            continuousPtzTimer.Start();

        }

        public void PanTiltStop()
        {
            continuousPan = 0;
            continuousTilt = 0;

            // Fields are zeroed and the timer stopped before the explicit zero command, so no tick
            // follows it with motion.
            continuousPtzTimer.Stop();

            oscarDvr.PanTilt(cameraId, 0.0, 0.0);
        }

        private void Zoom(String zoom)
        {
            // A single number such as "1" or "-1", scaled by PtzSpeed like pan and tilt.
            continuousZoom = Convert.ToDouble(zoom);

            if (continuousZoom != 0)
            {
                oscarDvr.Zoom(cameraId, continuousZoom * PtzSpeed);
            }

            continuousPtzTimer.Start();
        }

        private void ZoomStop()
        {
            continuousZoom = 0;
            continuousPtzTimer.Stop();

            oscarDvr.Zoom(cameraId, 0.0);
        }

        /// <summary>
        /// Resends each axis group whose velocity is nonzero, so a held button keeps the camera
        /// moving at the current PtzSpeed.
        /// </summary>
        private void continuousPtzTimer_Tick(object sender, EventArgs e)
        {
            if ((continuousPan != 0) || (continuousTilt != 0))
            {
                oscarDvr.PanTilt(cameraId, continuousPan * PtzSpeed, continuousTilt * PtzSpeed);
            }
            if(continuousZoom != 0)
            {
                oscarDvr.Zoom(cameraId, continuousZoom * PtzSpeed);
            }
        }

        private ICommand panTiltCommand;
        public ICommand PanTiltCommand
        {
            get
            {
                return this.panTiltCommand ?? (this.panTiltCommand = new RelayCommand(param =>
                {
                    PanTilt(param as String);
                }));
            }
        }

        private ICommand panTiltStopCommand;
        public ICommand PanTiltStopCommand
        {
            get
            {
                return this.panTiltStopCommand ?? (this.panTiltStopCommand = new RelayCommand(param =>
                {
                    PanTiltStop();
                }));
            }
        }

        private ICommand zoomCommand;
        public ICommand ZoomCommand
        {
            get
            {
                return this.zoomCommand ?? (this.zoomCommand = new RelayCommand(param =>
                {
                    Zoom(param as String);
                }));
            }
        }

        private ICommand zoomStopCommand;
        public ICommand ZoomStopCommand
        {
            get
            {
                return this.zoomStopCommand ?? (this.zoomStopCommand = new RelayCommand(param =>
                {
                    ZoomStop();
                }));
            }
        }

    }
}
