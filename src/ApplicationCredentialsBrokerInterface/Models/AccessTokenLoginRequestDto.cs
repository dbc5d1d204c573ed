using System.Runtime.Serialization;

namespace ApplicationCredentialsBrokerInterface.Models
{
    /// <summary>
    /// Запрос на вход по токену доступа с IP адреса клиента.
    /// </summary>
    [DataContract]
    public class AccessTokenLoginRequestDto
    {
        [DataMember]
        public string AccessToken { get; set; }

        [DataMember]
        public string Ip { get; set; }
    }
}
