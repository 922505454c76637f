/*
 * Covers start-up pieces. It checks how CommandArgModel reads the command line and when it asks
 * for help, and how ConfigReader takes settings from an exe's config. It also checks that
 * LogConfigMonitor reapplies log4net.config after changes, and how EventNotifier and TaskReactor
 * run handlers and delayed actions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenneDex;
using FenneDex.Events;
using FenneDex.Logging;
using FenneDex.Logging.Interfaces;
using FenneDex.Model;
using log4net;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace FenneDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void PlaybackCommandLineGivesConnectionCameraAndTimes()
        {
            // Each option is a letter with its value joined on. So -sdvr1:8080 gives host dvr1 and
            // port 8080, and -b013000 is read as HHMMSS, 01:30:00, and joined to the -d date.
            var arg = new CommandArgModel(new[] { "-sdvr1:8080", "-uadmin", "-psecret", "-c2", "-mplayback", "-d12252026", "-b013000", "-o12262026", "-e020000" });

            Assert.False(arg.ShowHelp);
            Assert.Equal(("dvr1", 8080, "admin", "secret", 2), (arg.Host, arg.Port, arg.Username, arg.Password, arg.CameraId));
            Assert.False(arg.ViewLive);
            Assert.True(arg.AutoStart);
            Assert.Equal(new DateTime(2026, 12, 25, 1, 30, 0), arg.PlaybackTime);
            Assert.Equal(new DateTime(2026, 12, 26, 2, 0, 0), arg.PlaybackStopTime);
        }

        [Fact]
        public void HostAndUserAloneNeedNoHelp()
        {
            Assert.False(new CommandArgModel(new[] { "-sdvr1", "-uadmin" }).ShowHelp);
        }

        /// <summary>
        /// Help is expected for -h or /help even with other options, for a line with no user name,
        /// and for playback whose -d date has four digits instead of eight.
        /// </summary>
        [Theory]
        [InlineData("-h -sdvr1 -uadmin")]
        [InlineData("/help -sdvr1 -uadmin")]
        [InlineData("-sdvr1 -padmin -mlive")]
        [InlineData("-sdvr1 -uadmin -c2 -mplayback -d1225")]
        public void HelpIsShownForHelpOrAnIncompleteCommandLine(string commandLine)
        {
            Assert.True(new CommandArgModel(commandLine.Split(' ')).ShowHelp);
        }

        [Fact]
        public void SettingsComeFromTheExeConfigElseTheDefaults()
        {
            string folder = TestFiles.NewFolder();
            string exe = TestFiles.WriteExeConfig(folder, "set", "http://127.0.0.1:9/", "stun.test");
            // The blank config keeps both keys with empty values. That config, and an exe with no
            // config at all, should give the default settings.
            string blank = TestFiles.WriteExeConfig(folder, "blank", "", "");

            Assert.Equal("http://127.0.0.1:9/", ConfigReader.GetCloudUrl(exe));
            Assert.Equal("stun.test", ConfigReader.GetStunServer(exe));
            Assert.Equal("https://cloud.example", ConfigReader.GetCloudUrl(blank));
            Assert.Equal("stun.example", ConfigReader.GetStunServer(blank));
            Assert.Equal("https://cloud.example", ConfigReader.GetCloudUrl(Path.Combine(folder, "absent.exe")));
        }

        [Fact]
        public void LogConfigIsAppliedAndReappliedWhenTheFileChanges()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "log4net.config");
            File.WriteAllText(file, LogConfig("INFO"));
            using (new LogConfigMonitor(file))
            {
                // Under INFO the test expects the Notice write to arrive as Info. The logger
                // should be named after the category with an oecore. prefix, and the message
                // rendered as [category:code] text.
                new Logger().Write(DateTime.UtcNow, "net", LogLevel.Notice, 3, "up");
                LoggingEvent logged = Assert.Single(Memory().PopAllEvents());
                Assert.Equal((Level.Info, "oecore.net", "[net:3] up"), (logged.Level, logged.LoggerName, logged.RenderedMessage));

                File.WriteAllText(file, LogConfig("WARN"));
                // The write time is pushed ahead so the rewrite differs from the first write. The
                // loop then waits up to 100 × 100 ms for WARN to take hold.
                File.SetLastWriteTime(file, DateTime.Now.AddSeconds(2));
                for (int i = 0; i < 100 && LogManager.GetLogger("oecore.net").IsInfoEnabled; i++)
                {
                    Thread.Sleep(100);
                }
                new Logger().Write(DateTime.UtcNow, "net", LogLevel.Notice, 3, "up");
                Assert.Empty(Memory().PopAllEvents());
            }
        }

        static string LogConfig(string level)
        {
            return "<log4net><appender name=\"Memory\" type=\"log4net.Appender.MemoryAppender\" />" +
                "<root><level value=\"" + level + "\" /><appender-ref ref=\"Memory\" /></root></log4net>";
        }

        static MemoryAppender Memory()
        {
            // Single() fails the test unless that repository holds exactly one MemoryAppender.
            return LogManager.GetRepository(typeof(LogConfigMonitor).Assembly).GetAppenders().OfType<MemoryAppender>().Single();
        }

        [Fact]
        public async Task NotifierRunsTheHandlerThroughTheReactorOrAtOnce()
        {
            TaskScheduler scheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;
            var ranOn = new TaskCompletionSource<TaskScheduler>();
            // The handler records which scheduler it ran on. WaitAsync fails the test after five
            // seconds instead of hanging.
            EventNotifier.NotifyEvent(new TaskReactor(scheduler), this, (EventHandler)((s, e) => ranOn.SetResult(TaskScheduler.Current)), null);
            Assert.Same(scheduler, await ranOn.Task.WaitAsync(TimeSpan.FromSeconds(5)));

            bool ran = false;
            // Without a reactor, the handler is expected to have run before NotifyEvent returns.
            EventNotifier.NotifyEvent(this, (s, e) => ran = true);
            Assert.True(ran);
        }

        [Fact]
        public async Task DelayedActionWhoseTokenIsCancelledNeverRuns()
        {
            var cancel = new CancellationTokenSource();
            bool ran = false;
            new TaskReactor(TaskScheduler.Default).Schedule(() => ran = true, TimeSpan.FromMilliseconds(100), cancel.Token);
            // The token is cancelled well inside the 100 ms delay, and the 400 ms wait outlasts
            // that delay, so a run would have been seen.
            cancel.Cancel();
            await Task.Delay(400);
            Assert.False(ran);
        }
    }
}
