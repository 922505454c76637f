/*
 * Code-behind for the main window, which drives two native render surfaces, one for live video and
 * one for playback, each split into a grid of panes. On load it puts a ControlHost into each host
 * element, builds a render surface on its handle, creates one pane per display slot, and hooks
 * both surfaces to CompositionTarget.Rendering so they draw on every WPF frame. View-model
 * ModelChanged events and host size changes lay the panes out again and attach or detach streams.
 * Start-up options can auto-connect, pick a camera and switch to playback, with a one-shot timer
 * starting play. Closing unhooks events and disposes panes, surfaces and the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using OscarDotNet;
using ApiDefs = OscarDotNet.ApiDefs;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Input;
using log4net;
using System.Windows.Media;
using System.Text.RegularExpressions;
using FenneDex.ViewModel;
using System.Windows.Threading;
using FenneDex.Model;
using System.Windows.Media.Animation;

namespace FenneDex.View
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The logger is named after App, so entries from this window appear under that type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(App));

        //Live
        private MainWindowViewModel viewModel;
        /// <summary>
        /// Pane i shows display slot i; RepositionPanes and AttachOrDetachStreams index this list
        /// with the model's slot numbers, so it must hold at least PaneCount panes.
        /// </summary>
        private readonly List<RenderPane> renderPanes = new List<RenderPane>();
        private RenderSurface renderSurface;

        private RenderSurface renderSurfacePlayback;
        private readonly List<RenderPane> renderPlaybackPanes = new List<RenderPane>();

        private ControlHost videoControlHost;
        private ControlHost videoPlaybackControlHost;
        /// <summary>
        /// Set only after both surfaces and pane lists exist; the SizeChanged handlers return early
        /// until then, because they would use surfaces that are still null.
        /// </summary>
        private bool initialized;
        private CommandArgModel commandArg;
        /// <summary>
        /// One-shot timer that starts playback 250 ms after auto-connect has switched to playback;
        /// its tick handler stops it.
        /// </summary>
        private DispatcherTimer autoStartPlayback = new DispatcherTimer();

        public MainWindow(CommandArgModel commandArg)
        {
            InitializeComponent();
            InitializeViewModel();
            this.commandArg = commandArg;

            autoStartPlayback.Tick += new EventHandler(autoStartPlayback_Tick);
            autoStartPlayback.Interval = new TimeSpan(0, 0, 0, 0, 250);
        }

        /// <summary>
        /// Plays from the picker's time, which Window_Loaded set to PlaybackTime. An auto stop is
        /// set only when the stop time is strictly later: start 10:00 and stop 10:05 gives Compare
        /// &lt; 0, so playback stops at 10:05, while equal or earlier times play with no stop.
        /// Errors are logged, and the timer is stopped in every case, so this runs once.
        /// </summary>
        private void autoStartPlayback_Tick(Object sender, EventArgs e)
        {
            try
            {
                ViewModel.Play(playbackTimePicker.Value);

                if (DateTime.Compare(commandArg.PlaybackTime, commandArg.PlaybackStopTime) < 0)
                {
                    viewModel.SetAutoStopPlayback(commandArg.PlaybackStopTime);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception.Message);
            }

            autoStartPlayback.Stop();
        }

        /// <summary>
        /// Casts DataContext on first use and caches it in the viewModel field. Many members read
        /// that field directly, so they depend on this getter having run; Window_Loaded calls it
        /// before any of them.
        /// </summary>
        private MainWindowViewModel ViewModel
        {
            get { return viewModel ?? (viewModel = DataContext as MainWindowViewModel); }
        }

        private void InitializeViewModel()
        {
            DataContext = new MainWindowViewModel();
        }

        /// <summary>
        /// Skipped in the designer. Both surfaces are sized from the host elements' actual size at
        /// this point, and the live and playback setup must both finish before initialized is set.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Live
            ViewModel.VideoDisplay.ModelChanged += ViewModel_ModelChanged;
            ViewModel.VideoPlaybackDisplay.ModelChanged += ViewModel_PlaybackModelChanged;

            // The native surface draws into the ControlHost's window handle, so the host is
            // created and placed in the element before CreateRenderSurface uses its Handle.
            videoControlHost = new ControlHost(ControlHostElement.ActualHeight, ControlHostElement.ActualWidth);
            ControlHostElement.Child = videoControlHost;
            renderSurface = ViewModel.OscarContext.CreateRenderSurface(videoControlHost.Handle);
            CreateOrDestroyPanes();

            // Playback
            videoPlaybackControlHost = new ControlHost(ControlPlaybackHostElement.ActualHeight, ControlPlaybackHostElement.ActualWidth);
            ControlPlaybackHostElement.Child = videoPlaybackControlHost;
            renderSurfacePlayback = ViewModel.OscarContext.CreateRenderSurface(videoPlaybackControlHost.Handle);
            CreateOrDestroyPlaybackPanes();
            initialized = true;

            // Both surfaces render on every WPF frame; the handlers check for null because
            // Window_Closing disposes the surfaces and clears the fields.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            CompositionTarget.Rendering += CompositionTargetPlayback_Rendering;

            // Missing options become empty strings so that the Trim checks in btnConnect_Click
            // have text to work on.
            viewModel.connectionSettings.Host = commandArg.Host??"";
            viewModel.connectionSettings.HttpPort = commandArg.Port;
            viewModel.connectionSettings.UserName = commandArg.Username??"";
            // Setting the PasswordBox raises Password_PasswordChanged, which copies the value into
            // connectionSettings.
            Password.Password = commandArg.Password??"";

            if (commandArg.AutoStart) //Auto-Connect
            {
                try
                {
                    await viewModel.AddDvr();
                    // CameraId 0 shows the startup quad; any other id is looked up by integration
                    // id, and the lookup yields null when no camera matches.
                    if (commandArg.CameraId == 0)
                    {
                        viewModel.ShowStartupLiveQuad();
                    }
                    else
                    {
                        viewModel.ShowCameraLive(viewModel.CameraList.GetCameraByIntegrationId(commandArg.CameraId), -1);
                    }
                    //switch to playback
                    if (!commandArg.ViewLive)
                    {
                        // SwitchMode toggles the mode, so this enters playback only if the window
                        // is still in live mode after connecting.
                        SwitchMode();
                        viewModel.PlaybackTime = commandArg.PlaybackTime;
                        playbackTimePicker.Value = commandArg.PlaybackTime;

                        // Play itself is left to the timer tick, which reads the picker value set
                        // just above.
                        autoStartPlayback.Start();
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception is logged when there is one, since it usually carries
                    // the underlying connection error; the user sees only a generic message.
                    if (ex.InnerException != null)
                    {
                        Log.Error(ex.InnerException.Message);
                    }
                    else
                    {
                        Log.Error(ex.Message);
                    }
                    ViewModel.ConnectionStatus = "Unable to connect to recorder.";
                    Log.Error("Unable to connect to recorder.");
                    MessageBox.Show("Unable to connect to recorder.");
                }
            }
        }

        /// <summary>
        /// Clears the list and creates one pane on the live surface for each display slot. Old
        /// panes are not disposed here; Grids_SelectionChanged disposes them before calling this.
        /// </summary>
        private void CreateOrDestroyPanes()
        {
            renderPanes.Clear();
            for (int i = 0; i < viewModel.VideoDisplay.PaneCount(); ++i)
            {
                renderPanes.Add(renderSurface.CreateRenderPane());
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (renderSurface != null)
            {
                renderSurface.Render();
            }
        }

        /// <summary>
        /// The model changed which streams go where, so the layout and the stream bindings are both
        /// refreshed.
        /// </summary>
        private void ViewModel_ModelChanged(object sender, EventArgs e)
        {
            RepositionPanes();
            AttachOrDetachStreams();
        }

        private void ViewModel_PlaybackModelChanged(object sender, EventArgs e)
        {
            RepositionPlaybackPanes();
            AttachOrDetachPlaybackStreams();
        }

        /// <summary>
        /// Lays panes out row by row over the host. Each edge comes from the cumulative fraction of
        /// the size, so rounding leaves no gaps: a height of 301 with 2 rows gives bottoms of
        /// (int)150.5 = 150 and 301, and row two starts at 150. The list must hold at least
        /// RowCount × ColumnCount panes.
        /// </summary>
        private void RepositionPanes()
        {
            var paneIndex = 0;
            var lastBottom = 0;
            // Pane moves and the surface resize happen inside one lock and unlock pair, which must
            // stay matched.
            renderSurface.LockRenderSurface();
            for (int y = 0; y < viewModel.VideoDisplay.RowCount; ++y)
            {
                var paneBottom = (int)((y + 1) * videoControlHost.ActualHeight / viewModel.VideoDisplay.RowCount);
                int lastRight = 0;
                for (int x = 0; x < viewModel.VideoDisplay.ColumnCount; ++x)
                {
                    var paneRight = (int)((x + 1) * videoControlHost.ActualWidth / viewModel.VideoDisplay.ColumnCount);

                    var rect = new ApiDefs.RECT
                    {
                        left = lastRight,
                        top = lastBottom,
                        right = paneRight,
                        bottom = paneBottom
                    };
                    renderPanes[paneIndex].MoveRenderPane(rect);

                    ++paneIndex;
                    lastRight = paneRight;
                }

                lastBottom = paneBottom;
            }
            // The surface is resized to the host's current size before unlocking, so the pane
            // rectangles and the surface agree.
            renderSurface.ResizeRenderSurface((int)videoControlHost.ActualWidth, (int)videoControlHost.ActualHeight);
            renderSurface.UnlockRenderSurface();
        }

        /// <summary>
        /// Each pane gets the stream that the display model reports for the same index, or is
        /// detached when that slot holds no stream.
        /// </summary>
        private void AttachOrDetachStreams()
        {
            for (int i = 0; i < viewModel.VideoDisplay.PaneCount(); ++i)
            {
                VideoStream videoStream = viewModel.VideoDisplay.GetStreamInPane(i);
                if (videoStream != null)
                {
                    renderPanes[i].AttachStream(videoStream);
                }
                else
                {
                    renderPanes[i].DetachPane();
                }
            }
        }

        /// <summary>
        /// Host size changes reflow the live grid once setup is done.
        /// </summary>
        private void ControlHostElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!initialized)
            {
                return;
            }
            RepositionPanes();
            AttachOrDetachStreams();
        }

        /// <summary>
        /// Event handlers are removed first so that nothing renders or reflows onto disposed
        /// objects. Panes are disposed before their surface, live before playback, then Oscar is
        /// stopped and the view model disposed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Live
            ViewModel.VideoDisplay.ModelChanged -= ViewModel_ModelChanged;
            ViewModel.VideoPlaybackDisplay.ModelChanged -= ViewModel_PlaybackModelChanged;
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            CompositionTarget.Rendering -= CompositionTargetPlayback_Rendering;
            foreach (RenderPane pane in renderPanes)
            {
                pane.Dispose();
            }
            renderPanes.Clear();
            if (renderSurface != null)
            {
                renderSurface.Dispose();
                renderSurface = null;
            }

            // Playback
            foreach (RenderPane pane in renderPlaybackPanes)
            {
                pane.Dispose();
            }
            renderPlaybackPanes.Clear();
            if (renderSurfacePlayback != null)
            {
                renderSurfacePlayback.Dispose();
                renderSurfacePlayback = null;
            }

            //stop oscar
            ViewModel.StopOscar();

            ViewModel.Dispose();
            // Clearing DataContext releases the bindings to the disposed view model.
            DataContext = null;
        }

        /// <summary>
        /// Checks the user name first and then the host, reporting only the first one that is
        /// blank. Connection failures are handled the same way as in auto-connect.
        /// </summary>
        private async void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.connectionSettings.UserName.Trim() == "")
            {
                MessageBox.Show("Please enter a User / Email address.");
                return;
            }
            else if (viewModel.connectionSettings.Host.Trim() == "")
            {
                MessageBox.Show("Please enter a Recorder.");
                return;
            }
            try
            {
                await viewModel.AddDvr();
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    Log.Error(ex.InnerException.Message);
                }
                else
                {
                    Log.Error(ex.Message);
                }
                ViewModel.ConnectionStatus = "Unable to connect to recorder.";
                Log.Error("Unable to connect to recorder.");
                MessageBox.Show("Unable to connect to recorder.");
            }
        }

        /// <summary>
        /// Blocks any typed text containing a non-digit: "12" passes, while "1a" or "-" is marked
        /// handled and dropped.
        /// </summary>
        private void Numeric_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.connectionSettings.Password = Password.Password;
        }

        /// <summary>
        /// The guard skips selection events raised before Window_Loaded has built the host, or
        /// before an Oscar context exists. After the view model switches layout, the old panes are
        /// detached and disposed, then rebuilt for the new pane count, laid out and refilled.
        /// </summary>
        private void Grids_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((videoControlHost != null) && (ViewModel.OscarContext != null))
            {
                viewModel.ChangeGridDisplay();

                renderPanes.ForEach(pane =>
                {
                    pane.DetachPane();
                    pane.Dispose();
                });

                CreateOrDestroyPanes();

                RepositionPanes();
                AttachOrDetachStreams();
            }
        }

        private void btnSwitchMode_Click(object sender, RoutedEventArgs e)
        {
            SwitchMode();
        }

        /// <summary>
        /// Toggles between live and playback. The button shows the mode it would switch to and the
        /// title shows the current one; entering playback pauses live, and leaving it resumes live
        /// and pauses playback.
        /// </summary>
        private void SwitchMode()
        {
            viewModel.PlaybackEnabled = !viewModel.PlaybackEnabled;
            if (viewModel.PlaybackEnabled)
            {
                btnSwitchMode.Content = "Live";

                this.Title = "Search";

                ViewModel.PauseLive();

            }
            else
            {
                btnSwitchMode.Content = "Search";

                this.Title = "Live";

                ViewModel.ResumeLive();
                ViewModel.PausePlayback();
            }
        }

        /// <summary>
        /// Playback counterpart of CreateOrDestroyPanes, sized by VideoPlaybackDisplay's pane
        /// count.
        /// </summary>
        private void CreateOrDestroyPlaybackPanes()
        {
            renderPlaybackPanes.Clear();
            for (int i = 0; i < ViewModel.VideoPlaybackDisplay.PaneCount(); ++i)
            {
                renderPlaybackPanes.Add(renderSurfacePlayback.CreateRenderPane());
            }
        }

        private void ControlPlaybackHostElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!initialized)
            {
                return;
            }
            RepositionPlaybackPanes();
            AttachOrDetachPlaybackStreams();
        }

        /// <summary>
        /// Same grid layout as RepositionPanes, applied to the playback host, surface and panes.
        /// </summary>
        private void RepositionPlaybackPanes()
        {
            var paneIndex = 0;
            var lastBottom = 0;
            renderSurfacePlayback.LockRenderSurface();
            for (int y = 0; y < ViewModel.VideoPlaybackDisplay.RowCount; ++y)
            {
                var paneBottom = (int)((y + 1) * videoPlaybackControlHost.ActualHeight / ViewModel.VideoPlaybackDisplay.RowCount);
                int lastRight = 0;
                for (int x = 0; x < ViewModel.VideoPlaybackDisplay.ColumnCount; ++x)
                {
                    var paneRight = (int)((x + 1) * videoPlaybackControlHost.ActualWidth / ViewModel.VideoPlaybackDisplay.ColumnCount);

                    var rect = new ApiDefs.RECT
                    {
                        left = lastRight,
                        top = lastBottom,
                        right = paneRight,
                        bottom = paneBottom
                    };
                    renderPlaybackPanes[paneIndex].MoveRenderPane(rect);

                    ++paneIndex;
                    lastRight = paneRight;
                }

                lastBottom = paneBottom;
            }
            renderSurfacePlayback.ResizeRenderSurface((int)videoPlaybackControlHost.ActualWidth, (int)videoPlaybackControlHost.ActualHeight);
            renderSurfacePlayback.UnlockRenderSurface();
        }

        /// <summary>
        /// Same pane-to-stream matching as AttachOrDetachStreams, using the playback display and
        /// panes.
        /// </summary>
        private void AttachOrDetachPlaybackStreams()
        {
            for (int i = 0; i < ViewModel.VideoPlaybackDisplay.PaneCount(); ++i)
            {
                VideoStream videoStream = ViewModel.VideoPlaybackDisplay.GetStreamInPane(i);
                if (videoStream != null)
                {
                    renderPlaybackPanes[i].AttachStream(videoStream);
                }
                else
                {
                    renderPlaybackPanes[i].DetachPane();
                }
            }
        }

        private void CompositionTargetPlayback_Rendering(object sender, EventArgs e)
        {
            if (renderSurfacePlayback != null)
            {
                renderSurfacePlayback.Render();
            }
        }

        /// <summary>
        /// Starts playback from the picker's time; errors are only logged, and the user gets no
        /// message.
        /// </summary>
        private void playbackFind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewModel.Play(playbackTimePicker.Value);
            }
            catch (Exception exception)
            {
                Log.Error(exception.Message);
            }
        }

        /// <summary>
        /// A double-click shows the camera live in live mode, or makes it the playback camera in
        /// playback mode.
        /// </summary>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CameraListView.SelectedItem != null)
            {
                if (!viewModel.PlaybackEnabled)
                {
                    viewModel.ShowCameraLive(CameraListView.SelectedItem as CameraItem, -1);
                }
                else
                {
                    viewModel.SetPlaybackCamera(CameraListView.SelectedItem as CameraItem);
                }
            }
        }

        /// <summary>
        /// Where the left button went down over the list, or null when no drag is pending. It is
        /// set only if empty, and cleared on button up or once a drag starts.
        /// </summary>
        Point? potentialDragStartPoint = null;
        private void CameraListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (potentialDragStartPoint == null)
            {
                potentialDragStartPoint = e.GetPosition(CameraListView);
            }
        }

        private void CameraListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            potentialDragStartPoint = null;
        }

        private void CameraListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!potentialDragStartPoint.HasValue)
                return;

            // A move of more than one unit from the press point starts a drag of the item that was
            // under the press point, not under the current pointer.
            if ((e.GetPosition(CameraListView) - potentialDragStartPoint.Value).Length > 1) // Some trivial drags are not encorage
            {
                CameraItem dragedObj = GetDataFromListBox(CameraListView, potentialDragStartPoint.Value) as CameraItem;

                if (dragedObj != null)
                {
                    // DoDragDrop returns only when the drag ends, so the pending start point is
                    // cleared afterwards.
                    DragDrop.DoDragDrop(CameraListView, dragedObj, DragDropEffects.Move);
                    potentialDragStartPoint = null;
                }
            }
        }

        /// <summary>
        /// Hit-tests the point, then walks up the visual tree until it reaches an element that is a
        /// container generated by the list, and returns that container's item. It returns null when
        /// nothing is hit or when the walk reaches the list itself.
        /// </summary>
        private static object GetDataFromListBox(ListView source, Point point)
        {
            if (source.InputHitTest(point) is UIElement element)
            {
                object data = DependencyProperty.UnsetValue;

                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }

                    if (element == source)
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the live pane whose rectangle contains the drop point, measured in the coordinates
        /// of the Border that raised the event. FindIndex yields -1 when no pane contains the
        /// point, and that value is passed on to ShowCameraLive.
        /// </summary>
        private void ControlHostElement_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(CameraItem)))
            {
                Point dropPosition = e.GetPosition(sender as Border);
                var dropedItem = (CameraItem)e.Data.GetData(typeof(CameraItem));
                int targetIndex = renderPanes.FindIndex(w => w.PaneRect.Contains(dropPosition));
                ViewModel.ShowCameraLive(dropedItem, targetIndex);
            }
        }
    }
}
