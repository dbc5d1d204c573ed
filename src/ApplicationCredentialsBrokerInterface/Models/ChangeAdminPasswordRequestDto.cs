using System.Runtime.Serialization;

namespace ApplicationCredentialsBrokerInterface.Models
{
    /// <summary>
    /// Запрос на смену пароля администратора.
    /// </summary>
    [DataContract]
    public class ChangeAdminPasswordRequestDto
    {
        [DataMember]
        public string OldPassword { get; set; }

        [DataMember]
        public string NewPassword { get; set; }
    }
}
