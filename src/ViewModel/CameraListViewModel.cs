using FenneDex.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FenneDex.ViewModel
{
    public class CameraListViewModel : ViewModelBase
    {
        readonly ObservableCollection<CameraItem> cameraItems;

        public CameraListViewModel()
        {
            cameraItems = new ObservableCollection<CameraItem>();
        }

        public ObservableCollection<CameraItem> Items { get { return cameraItems; } }

        /// <summary>
        /// Returns the first match, or null when none has that integration id.
        /// </summary>
        public CameraItem GetCameraByIntegrationId(int integrationId)
        {
            foreach (var c in cameraItems)
            {
                if (c.IntegrationId == integrationId) return c;
            }
            return null;
        }
        /// <summary>
        /// Merges by Camera.Id. Existing items keep their identity and subscription, new cameras
        /// are appended, and items absent from cameras are unsubscribed and removed. Each item is
        /// matched once, so an Id listed twice in cameras is kept as two items.
        /// </summary>
        public void SetCameras(List<Camera> cameras)
        {
            List<CameraItem> remaining = new List<CameraItem>(cameraItems);

            foreach (var c in cameras)
            {
                CameraItem item = remaining.Find(ci => ci.Camera.Id == c.Id);
                if (item != null)
                {
                    item.Camera = c;  // Update priviously discovered camera
                    remaining.Remove(item);  // Don't remove if it's still here
                }
                else
                {
                    // Add New Camera
                    item = new CameraItem(c);
                    item.CameraStateChanged += OnCameraStateChanged;
                    cameraItems.Add(item);
                }
            }
            // remaining cameras are no longer there

            foreach (var ci in remaining)
            {
                ci.CameraStateChanged -= OnCameraStateChanged;
                cameraItems.Remove(ci);
            }
        }

        /// <summary>
        /// Re-raises an item's event with the list as sender and the original args.
        /// </summary>
        private void OnCameraStateChanged(object sender, EventArgs args)
        {
            if (CameraStateChanged != null)
                CameraStateChanged(this, args);
        }
        public event EventHandler CameraStateChanged;
    }
}
