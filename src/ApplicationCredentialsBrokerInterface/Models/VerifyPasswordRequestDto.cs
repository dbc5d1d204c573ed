using System.Runtime.Serialization;

namespace ApplicationCredentialsBrokerInterface.Models
{
    /// <summary>
    /// Запрос на проверку пароля администратора.
    /// </summary>
    [DataContract]
    public class VerifyPasswordRequestDto
    {
        [DataMember]
        public string Password { get; set; }
    }
}
