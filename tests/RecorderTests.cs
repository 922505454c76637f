/*
 * Runs DvrManager, Dvr, CameraListViewModel and VideoDisplayViewModel against recorders described
 * in an XML file. Each test writes that file through TestFiles.WriteRecorders, which also points
 * the environment variable at it, then connects to the IP recorder. The cloud test instead serves
 * login information with LoginInfoServer and reaches the second recorder through it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CloudService;
using FenneDex.Model;
using FenneDex.ViewModel;
using FenneDex.WebApi;
using OscarDotNet;
using OscarDotNet.ApiDefs;
using Xunit;
using static FenneDex.Tests.TestFiles;

namespace FenneDex.Tests
{
    /// <summary>
    /// These tests point the SDK at their own recorders file through a process-wide environment
    /// variable, so they share one collection and never run in parallel.
    /// </summary>
    [Collection("Recorders")]
    public class RecorderTests
    {
        /// <summary>
        /// Five cameras with integration ids 1 to 5; only c has audio, which the audio test
        /// switches.
        /// </summary>
        static readonly string FiveCameras = Camera("a", 1, "Door") + Camera("b", 2, "Yard") + Camera("c", 3, "Desk", "Audio=\"true\"") +
            Camera("d", 4, "Dock") + Camera("e", 5, "Roof");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own context.
        /// </summary>
        readonly OscarContext context = new OscarContext();

        async Task<Dvr> Connect()
        {
            var manager = new DvrManager(context);
            return manager.GetDvr(await manager.AddDvr("127.0.0.1", "admin", "secret", 80, 0));
        }

        [Fact]
        public async Task ConnectByIpListsTheCamerasAndRefreshMergesThem()
        {
            string file = WriteRecorders(Camera("a", 1, "Door") + Camera("b", 2, "Yard"));
            var manager = new DvrManager(context);
            // Ids are expected to count from 1, and adding the same recorder again gives a new id
            // rather than the old one.
            Assert.Equal(1, await manager.AddDvr("127.0.0.1", "admin", "secret", 80, 0));
            Assert.Equal(2, await manager.AddDvr("127.0.0.1", "admin", "secret", 80, 0));
            // A wrong password must fail with a message naming the password and add no recorder,
            // so the count stays 2.
            Exception refused = await Assert.ThrowsAnyAsync<Exception>(() => manager.AddDvr("127.0.0.1", "admin", "wrong", 80, 0));
            Assert.Contains("password", refused.Message);
            Assert.Equal(2, manager.GetAllDvrs().Count);

            Dvr dvr = manager.GetDvr(1);
            var list = new CameraListViewModel();
            list.SetCameras(dvr.Cameras);
            Assert.Equal(new[] { "1: Door", "2: Yard" }, list.Items.Select(item => item.DisplayName));

            CameraItem yard = list.Items[1];
            // The refresh drops a and adds f; the item for b must stay the same object, not be
            // replaced.
            RewriteRecorders(file, Camera("b", 2, "Yard") + Camera("f", 6, "Gate"));
            await dvr.Refresh();
            list.SetCameras(dvr.Cameras);
            Assert.Equal(new[] { "2: Yard", "6: Gate" }, list.Items.Select(item => item.DisplayName));
            Assert.Same(yard, list.Items[0]);

            // Two cameras with the same id: calling SetCameras twice must keep both items and
            // leave the list as it was after the first call.
            RewriteRecorders(file, Camera("b", 2, "Yard") + Camera("b", 2, "Yard"));
            await dvr.Refresh();
            list.SetCameras(dvr.Cameras);
            list.SetCameras(dvr.Cameras);
            Assert.Equal(new[] { "2: Yard", "2: Yard" }, list.Items.Select(item => item.DisplayName));
        }

        [Fact]
        public async Task LiveGridFillsPanesInOrderAndWraps()
        {
            WriteRecorders(FiveCameras);
            Dvr dvr = await Connect();
            var display = new VideoDisplayViewModel(context, 2, 2, OscarStreamType.Sub);
            int changes = 0;
            display.ModelChanged += (s, e) => changes++;

            foreach (string id in new[] { "a", "b", "c", "d", "e" })
            {
                display.ShowCameraLive(dvr, id);
            }
            // Cameras a to d fill panes 0 to 3, and e wraps round into pane 0.
            Assert.Equal(new[] { "e", "b", "c", "d" }, Enumerable.Range(0, 4).Select(i => display.GetPane(i).CameraId));

            // An explicit pane puts a in pane 1, and the next camera given without one, b, goes to
            // pane 2.
            display.ShowCameraLive(dvr, "a", 1);
            display.ShowCameraLive(dvr, "b");
            Assert.Equal(new[] { "e", "a", "b", "d" }, Enumerable.Range(0, 4).Select(i => display.GetPane(i).CameraId));

            // b is already in pane 2 and the stream type is already Sub, so neither call may raise
            // ModelChanged.
            changes = 0;
            display.ShowCameraLive(dvr, "b", 2);
            display.StreamType = OscarStreamType.Sub;
            Assert.Equal(0, changes);

            display.RowCount = 1;
            Assert.Equal(new string[] { null, null }, Enumerable.Range(0, 2).Select(i => display.GetPane(i).CameraId));
            display.ShowCameraLive(dvr, "a");
            // Changing the grid again removes the stream just shown in pane 0.
            display.ColumnCount = 3;
            Assert.Null(display.GetStreamInPane(0));
        }

        [Fact]
        public async Task PlaybackMovesForwardBackwardAndHolds()
        {
            WriteRecorders(FiveCameras);
            Dvr dvr = await Connect();
            var display = new VideoDisplayViewModel(context, 1, 1, OscarStreamType.Play);
            display.SetPlaybackCamera(dvr, "a");
            var start = new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc);

            display.StartRecorded(start);
            display.Resume();
            await Task.Delay(300);
            DateTime forward = display.GetCurrentPlaybackTime();
            Assert.True(forward > start);

            // Backwards at speed 4, 300 ms of real time should move the clock back about 1.2 s,
            // below the forward reading.
            display.SetPlaybackDirection(false);
            display.SetPlaybackSpeed(4.0);
            await Task.Delay(300);
            Assert.True(display.GetCurrentPlaybackTime() < forward);

            // Once paused, the playback time must not move during the next 100 ms.
            display.Pause();
            DateTime held = display.GetCurrentPlaybackTime();
            await Task.Delay(100);
            Assert.Equal(held, display.GetCurrentPlaybackTime());
        }

        [Fact]
        public async Task SwitchingACamerasAudioReachesItsStream()
        {
            WriteRecorders(FiveCameras);
            Dvr dvr = await Connect();
            var list = new CameraListViewModel();
            list.SetCameras(dvr.Cameras);
            var display = new VideoDisplayViewModel(context, 1, 1, OscarStreamType.Main);
            // The test wires the list's change event to the display itself, and audio changes
            // reach the stream through this handler.
            list.CameraStateChanged += (s, e) => display.UpdateState();
            display.ShowCameraLive(dvr, "c");

            list.GetCameraByIntegrationId(3).AudioEnabled = true;
            Assert.True(display.GetStreamInPane(0).AudioEnabled);
        }

        [Fact]
        public async Task CloudDeviceLoginLeadsToItsRecorder()
        {
            string file = WriteRecorders(FiveCameras);
            // Port 0 makes the system pick a free port; the probe is stopped so LoginInfoServer
            // can listen on that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (var server = new LoginInfoServer("http://127.0.0.1:" + port + "/", file))
            {
                server.Start();
                // The exe config names the server as the cloud address, and ConfigReader reads it
                // back.
                string cloudUrl = ConfigReader.GetCloudUrl(WriteExeConfig(NewFolder(), "FenneDex", "http://127.0.0.1:" + port, ""));

                DeviceLoginInfo login = await WebApiMethods.GetDeviceLoginInfo(cloudUrl, "viewer", "pw", "dev-1");
                // The tenant id is the cloud recorder's CompanyId from the recorders file, and it
                // is passed on to AddCloudDvr.
                Assert.Equal("tenant-7", login.TenantId);
                var manager = new DvrManager(context);
                Dvr dvr = manager.GetDvr(await manager.AddCloudDvr(cloudUrl, "stun.test", login.TenantId, "viewer", "pw", "dev-1"));
                Assert.Equal(new[] { "Gate" }, dvr.Cameras.Select(camera => camera.Name));

                // With the wrong password the server answers 403. ThrowsAsync demands exactly
                // Exception, not a subtype, with this message.
                Exception refused = await Assert.ThrowsAsync<Exception>(() => WebApiMethods.GetDeviceLoginInfo(cloudUrl, "viewer", "nope", "dev-1"));
                Assert.Equal("Unable to connect to recorder: Unable to retrieve login information for the selected Device.", refused.Message);
            }
        }
    }
}
