/*
 * Fetches a device's login info from the cloud API. GetDeviceLoginInfo runs the blocking
 * Basic-auth GET in Get on a thread-pool thread, parses the JSON reply into the data contracts and
 * returns the inner content object. Any failure is rethrown as a plain Exception with a message
 * prefixed for display.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
namespace FenneDex.WebApi
{
    public class WebApiMethods
    {



        // gets device login credentials
        public static async Task<DeviceLoginInfo> GetDeviceLoginInfo(string cloudUrl, string username, string password, string deviceId)               
        {
            
            DeviceLoginInfoContent loginInfo = new DeviceLoginInfoContent();
            // Get joins this path to cloudUrl with a slash, so a device id of 42 requests
            // {cloudUrl}/api/device/logininfo/42.
            string requestUri = string.Format("api/device/logininfo/{0}", deviceId);
            try
            {
                string loginInfoJson = await Task.Run(() => Get(cloudUrl, username, password, requestUri));
                // The reply is re-encoded as UTF-16 for the stream, which
                // DataContractJsonSerializer detects from the bytes.
                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(loginInfoJson)))
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(loginInfo.GetType());
                    loginInfo = (DeviceLoginInfoContent)ser.ReadObject(ms);
                }
            }
            catch(Exception e)
            {
                // A 403 reply is recognised only by that text appearing in the exception message.
                if (e.Message.Contains("403"))
                {
                    throw new Exception("Unable to connect to recorder: Unable to retrieve login information for the selected Device.");
                }
                throw new Exception("Unable to connect to recorder: " +  e.Message);
            }

            return loginInfo.Content;
        }

        private static String Get(string cloudUrl, string username, string password, string apiString)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}", cloudUrl, apiString));
            request.Timeout = 5000;
            request.Method = "GET";
            request.KeepAlive = true;

            
            // Basic auth encodes "username:password" as ISO-8859-1 bytes and then Base64; the 5000
            // ms timeout above bounds the synchronous GetResponse.
            string combined_credentials = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password));
            request.Headers.Add("Authorization", "Basic " + combined_credentials);
            
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }


}
