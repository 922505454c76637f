/*
 * JSON data contracts for the device login info reply, whose payload sits inside a top-level
 * "content" object that DeviceLoginInfoContent unwraps.
 */
using System.Runtime.Serialization;
namespace FenneDex.WebApi
{
    [DataContract(IsReference=false)]
    public class DeviceLoginInfoContent
    {
        [DataMember(Name = "content")]
        public DeviceLoginInfo Content { get; set; }
    }

        
    [DataContract(IsReference=false)]
    public class DeviceLoginInfo
    {
        /// <summary>
        /// Each DataMember name gives the camelCase JSON key; some property names differ from their
        /// keys beyond casing, as userName maps to Username and uuid to UUID.
        /// </summary>
        [DataMember(Name = "userName")]
        public string Username { get; set; }
        [DataMember(Name = "uuid")]
        public string UUID { get; set; }
        [DataMember(Name = "resellerName")]
        public string ResellerName { get; set; }
        [DataMember(Name = "customerName")]
        public string CustomerName { get; set; }
        [DataMember(Name = "customerUri")]
        public string CustomerUri { get; set; }
        [DataMember(Name = "deviceName")]
        public string DeviceName { get; set; }
        [DataMember(Name = "deviceUri")]
        public string DeviceUri { get; set; }
        [DataMember(Name = "tenantId")]
        public string TenantId { get; set; }


    }



}
