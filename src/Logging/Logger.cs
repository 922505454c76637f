/*
 * Connects the native Oscar library's logging to log4net. Initialize pins this object and the
 * callback delegate with GC handles and registers the delegate, so native messages reach
 * LogCallback, which writes them to the App logger at a matching level. Write formats named
 * messages into loggers called "oecore." plus the name. Configure, which LogConfigMonitor calls
 * after each XmlConfigurator.Configure, walks every log4net logger named oecore or oecore.* and
 * sends the most verbose level each one enables to the library under its sub-name.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using FenneDex.Logging.Interfaces;
using log4net;
using OscarDotNet;
using OscarDotNet.ApiDefs;
using log4net.Core;
using log4net.Repository;

namespace FenneDex.Logging
{
    public class Logger : ILogTarget
    {
        /// <summary>
        /// Its IntPtr is the context value handed to the native library with the callback.
        /// </summary>
        private GCHandle gcHandleThis;
        private GCHandle gcHandleLogCallBack;
        /// <summary>
        /// The field holds a reference to the delegate for as long as this object lives. The
        /// delegate points at a static method, so it uses no instance state.
        /// </summary>
        readonly OscarLogCallback logDelegate = LogCallback; // prevents gc collection

        public Logger()
        {
        }

        public void Initialize()
        {
            this.gcHandleThis = GCHandle.Alloc(this);
            this.gcHandleLogCallBack = GCHandle.Alloc(this.logDelegate);
            
            IntPtr pThisRef = GCHandle.ToIntPtr(this.gcHandleThis);
            // The native library keeps the delegate and the context pointer; LogCallback ignores
            // the context.
            ApiWrapper.oscarSetLogCallback(this.logDelegate, pThisRef);
            ApiWrapper.oscarSetLogLevel(String.Empty, (int)LogLevel.Info);
        }

        /// <summary>
        /// With name "util.socket", id 3 and message "open", this writes "[util.socket:3] open" to
        /// logger "oecore.util.socket". An id of 0 or less omits the ":id" part.
        /// </summary>
        public void Write(DateTime time, string name, LogLevel level, int id, string message)
        {
            var log = LogManager.GetLogger("oecore." + name);

            var sb = new StringBuilder();
            sb.Append('[').Append(name);
            if (id > 0)
            {
                sb.Append(':').Append(id);
            }
            sb.Append("] ").Append(message);

            var outMessage = sb.ToString();

            // Notice is logged as Info, and any level not listed here falls to Debug.
            switch (level)
            {
                case LogLevel.Fatal:
                    log.Fatal(outMessage);
                    break;
                case LogLevel.Error:
                    log.Error(outMessage);
                    break;
                case LogLevel.Warning:
                    log.Warn(outMessage);
                    break;
                case LogLevel.Notice:
                case LogLevel.Info:
                    log.Info(outMessage);
                    break;

                default:
                    log.Debug(outMessage);
                    break;
            }
        }


        /// <summary>
        /// Runs when the native library sends a message. Every message goes to the logger for App,
        /// whatever its source, using the same level mapping as Write.
        /// </summary>
        static void LogCallback(IntPtr context, int level, string message)
        {
            ILog log = LogManager.GetLogger(typeof(App));

            switch ((LogLevel)level)
            {
                case LogLevel.Fatal:
                    log.Fatal(message);
                    break;
                case LogLevel.Error:
                    log.Error(message);
                    break;
                case LogLevel.Warning:
                    log.Warn(message);
                    break;
                case LogLevel.Notice:
                case LogLevel.Info:
                    log.Info(message);
                    break;

                default:
                    log.Debug(message);
                    break;
            }
        }

        /// <summary>
        /// Call this function to set the log level based on the log4net settings
        /// </summary>
        public void Configure()
        {
            foreach (ILoggerRepository repository in LogManager.GetAllRepositories())
            {
                foreach (ILogger logger in repository.GetCurrentLoggers())
                {
                    ConfigureLogger(logger);
                }
            }
        }

        /// <summary>
        /// "oecore.util.socket" sends "util.socket", since 7 is the length of "oecore.". For
        /// "oecore" and "oecore.default" a level is computed but not sent, and any other logger is
        /// left alone.
        /// </summary>
        static void ConfigureLogger(ILogger logger)
        {
            // names are 'oecore.' where the 'oecore' portion of the name is always lowercase, 'default' being the oscar default.
            // Note that suffix can have dots, such as oecore.util.socket

            string loggerName = logger.Name;

            string subName;
            if (loggerName.StartsWith("oecore."))
            {
                subName = loggerName.Substring(7);
            }
            else if (loggerName == "oecore")
            {
                subName = null;
            }
            else
            {
                return;
            }

            LogLevel level;
            // The most verbose enabled level wins, checked from Debug downwards. If none of Debug
            // through Error is enabled, for example when the logger is off, Fatal is sent.
            if (logger.IsEnabledFor(Level.Debug))
            {
                level = LogLevel.Debug;
            }
            else if (logger.IsEnabledFor(Level.Info))
            {
                level = LogLevel.Info;
            }
            else if (logger.IsEnabledFor(Level.Warn))
            {
                level = LogLevel.Warning;
            }
            else if (logger.IsEnabledFor(Level.Error))
            {
                level = LogLevel.Error;
            }
            else
            {
                level = LogLevel.Fatal;
            }

            if (subName != null && subName != "default")
            {
                ApiWrapper.oscarSetLogLevel(subName, (int)level);
            }
        }
    }
}
