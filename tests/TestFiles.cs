using System;
using System.IO;

namespace FenneDex.Tests
{
    static class TestFiles
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fennedex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes an empty exe and its config with the given appSettings; returns the exe's path.
        /// </summary>
        public static string WriteExeConfig(string folder, string name, string cloudUrl, string stunServer)
        {
            string exe = Path.Combine(folder, name + ".exe");
            File.WriteAllText(exe, "");
            File.WriteAllText(exe + ".config", "<configuration><appSettings>" +
                "<add key=\"DefaultCloudUrl\" value=\"" + cloudUrl + "\" />" +
                "<add key=\"DefaultStunServer\" value=\"" + stunServer + "\" /></appSettings></configuration>");
            return exe;
        }

        /// <summary>
        /// Writes a recorders file with one recorder reached by IP (admin / secret) holding the
        /// given Camera elements, and one reached through the cloud, and points the SDK at it.
        /// </summary>
        public static string WriteRecorders(string cameras)
        {
            string path = Path.Combine(NewFolder(), "recorders.xml");
            RewriteRecorders(path, cameras);
            Environment.SetEnvironmentVariable("OSCAR_RECORDERS", path);
            return path;
        }

        public static void RewriteRecorders(string path, string cameras)
        {
            File.WriteAllText(path, "<Recorders>" +
                "<Recorder HostName=\"127.0.0.1\" UserName=\"admin\" Password=\"secret\">" + cameras + "</Recorder>" +
                "<Recorder HostName=\"shop\" UserName=\"viewer\" Password=\"pw\" DeviceId=\"dev-1\" CompanyId=\"tenant-7\" DeviceName=\"Shop\">" +
                Camera("g", 1, "Gate") + "</Recorder></Recorders>");
        }

        public static string Camera(string id, int integrationId, string name, string more = "")
        {
            return "<Camera Id=\"" + id + "\" IntegrationId=\"" + integrationId + "\" Name=\"" + name + "\" " + more + " />";
        }
    }
}
