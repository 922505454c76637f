using System;
using System.IO;
using System.Threading;
using log4net;
using log4net.Config;

namespace FenneDex.Logging
{
    /// <summary>
    /// Applies a log4net XML file to log4net and to the native library's log levels, and reapplies
    /// it each time the file is written.
    /// </summary>
    public class LogConfigMonitor : IDisposable
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(LogConfigMonitor));
        /// <summary>
        /// Poll interval used only while the configuration file does not exist yet.
        /// </summary>
        static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(4.0);
        readonly string configFilePath;
        readonly Logger logger;
        FileInfo configFileInfo;
        FileSystemWatcher watcher;
        Timer timer;
        DateTime lastChangeTime;

        public LogConfigMonitor(string configFilePath)
        {
            this.configFilePath = configFilePath;
            // The native log callback is registered before any file is read, so native messages
            // reach log4net from the start.
            logger = new Logger();
            logger.Initialize();

            FileInfo fileInfo = new FileInfo(configFilePath);
            if (fileInfo.Exists)
            {
                StartLogging(fileInfo);
            }
            else
            {
                // don't have the config file yet maybe because assembly not copied yet, start checking for the config file
                // until it appears. At that point, we will start using the configuration
                timer = new Timer(OnCheckTimer, null, CheckInterval, CheckInterval);
            }
        }

        public void Dispose()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= OnConfigChanged;
                watcher.Dispose();
            }
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every four seconds until the file appears.
        /// </summary>
        void OnCheckTimer(object state)
        {
            FileInfo fileInfo = new FileInfo(configFilePath);
            if (fileInfo.Exists)
            {
                // starting watching the file (don't check anything anymore)
                timer.Dispose();
                timer = null;
                StartLogging(fileInfo);
            }
        }

        void StartLogging(FileInfo fileInfo)
        {
            this.configFileInfo = fileInfo;

            ConfigureLogging();

            // Baseline write time. A change event that reports this same time is ignored.
            lastChangeTime = File.GetLastWriteTime(configFileInfo.FullName);

            // DirectoryName is null for a root path. In that case the current directory is
            // watched.
            var folder = configFileInfo.DirectoryName ?? ".";

            // setup change monitoring
            watcher = new FileSystemWatcher
            {
                Path = folder,
                Filter = configFileInfo.Name,
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Security
            };
            watcher.Changed += OnConfigChanged;
            watcher.EnableRaisingEvents = true;
        }

        void OnConfigChanged(object source, FileSystemEventArgs args)
        {
            // FileSystemWatcher tends to file events/notifications multiple times.
            // Therefore, we make sure that we ignore subsequent/subsequent event firings that occur at a similar time
            var time = File.GetLastWriteTime(configFileInfo.FullName);
            // Repeated events for one save share the same write time, so only the first one
            // reconfigures.
            if (time == lastChangeTime)
            {
                return;
            }

            lastChangeTime = time;
            Log.InfoFormat("Log config {0} file changed, re-reading ({1})", configFileInfo, time);
            ConfigureLogging();
        }

        void ConfigureLogging()
        {
            // log4net is configured first so that logger.Configure reads the new levels.
            XmlConfigurator.Configure(configFileInfo);

            logger.Configure();
        }
    }
}
