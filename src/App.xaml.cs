/*
 * Starts the WPF application. OnStartup first begins watching log4net.config in the program's
 * folder, then parses the command-line arguments into a CommandArgModel. It then either shows the
 * usage text and shuts down, or opens MainWindow with those arguments. OnExit disposes the log
 * config monitor before the base class finishes exiting.
 */
using System;
using System.IO;
using System.Windows;
using FenneDex.Logging;
using FenneDex.Model;
using FenneDex.View;

namespace FenneDex
{
    public partial class App : Application
    {
        private const string Usage =
            "FenneDex [-s<host>[:<port>]] [-u<user>] [-p<password>] [-c<camera integration id>]\n" +
            "         [-m<live|playback>] [-d<MMDDYYYY>] [-b<HHMMSS>] [-o<MMDDYYYY>] [-e<HHMMSS>] [-g<preset>] [-h]\n\n" +
            "-s  recorder host (IP address or device name) and HTTP port\n" +
            "-u  user name\n" +
            "-p  password\n" +
            "-c  camera integration id (playback needs one)\n" +
            "-m  live or playback; connects at start\n" +
            "-d  playback date, -b playback start time\n" +
            "-o  stop date, -e stop time\n" +
            "-g  preset\n" +
            "-h  this help";

        private LogConfigMonitor logConfigMonitor;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            logConfigMonitor = new LogConfigMonitor(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"));

            var commandArg = new CommandArgModel(e.Args);
            if (commandArg.ShowHelp)
            {
                MessageBox.Show(Usage, "FenneDex");
                // Shutdown only asks the application to stop, so the return is what keeps
                // MainWindow from being created and shown after help.
                Shutdown();
                return;
            }
            new MainWindow(commandArg).Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            logConfigMonitor?.Dispose();
            base.OnExit(e);
        }
    }
}
