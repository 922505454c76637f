/*
 * Wraps a Camera for the camera list, exposing its fields read-only and a label built from
 * integration id and name, such as "3: Lobby".
 */
using FenneDex.Model;
using System;

namespace FenneDex.ViewModel
{
    public class CameraItem : ViewModelBase
    {
        public CameraItem(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; set; }

        public string Name
        {
            get { return Camera.Name; }
        }

        public string DisplayName
        {
            get { return (string.Format("{0}: {1}", Camera.IntegrationId, Camera.Name)); }
        }

        public string Id
        {
            get { return Camera.Id; }
        }

        public int IntegrationId
        {
            get { return Camera.IntegrationId; }
        }

        public bool Audio
        {
            get { return Camera.Audio; }
        }

        public bool AudioEnabled
        {
            get { return Camera.AudioEnabled; }
            // The new value is written to the wrapped Camera, then PropertyChanged is raised, then
            // CameraStateChanged, which CameraListViewModel forwards.
            set
            {
                Camera.AudioEnabled = value;
                OnPropertyChanged("AudioEnabled");
                if (CameraStateChanged != null)
                {
                    CameraStateChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler CameraStateChanged;

    }
}
