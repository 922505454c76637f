/*
 * Holds the connection settings the main window edits. User name, host and HTTP port are set
 * through the base class's UpdateProperty, while password, HTTPS port and STUN server are plain
 * auto-properties.
 */
using System;
using System.Runtime.CompilerServices;

namespace FenneDex.ViewModel
{
    public class ConnectionSettingsViewModel : ViewModelBase
    {
        string userName;
        string host;
        int httpPort;
        string cloudUrl;

        public string UserName
        {
            get => userName;
            set => UpdateProperty(ref userName, value);
        }

        public string Password { get; set; }

        public string Host
        {
            get => host;
            set => UpdateProperty(ref host, value);
        }

        public int HttpPort
        {
            get => httpPort;
            set => UpdateProperty(ref httpPort, value);
        }

        public int HttpsPort { get; set; }

        public string CloudUrl
        {
            get => cloudUrl;
            // Trailing slashes are stripped, so a value ending in "/" or "//" is stored without
            // them; a null value throws.
            set => cloudUrl = value.TrimEnd('/');
        }

        public string StunServer { get; set; }

        public ConnectionSettingsViewModel() : base()
        {
            UserName = "";
            Password = "";
            Host = "";
            // Defaults to 80 until MainWindow overwrites it with the command-line port.
            HttpPort = 80;
            HttpsPort = 0;
            // The cloud URL and STUN server come from ConfigReader, which is given this assembly's
            // file path.
            CloudUrl = ConfigReader.GetCloudUrl(this.GetType().Assembly.Location);
            StunServer = ConfigReader.GetStunServer(this.GetType().Assembly.Location);
        }
    }
}
