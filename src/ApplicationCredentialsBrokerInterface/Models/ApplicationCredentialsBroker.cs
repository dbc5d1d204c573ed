namespace ApplicationCredentialsBrokerInterface.Models {
    
    
    /// <summary>
    /// Перечисление на статусы получения токена доступа.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GetAccessTokenResult", Namespace="http://schemas.datacontract.org/2004/07/ApplicationCredentialsBrokerInterface.Mode" +
        "ls")]
    public enum GetAccessTokenResult : int {
        
        /// <summary>
        /// Нормальный успешный статус операции.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        /// <summary>
        /// Указанный RefreshToken не найден в системе. Обратитесь к администратору.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        RefreshTokenNotFound = 1,

        /// <summary>
        /// IP адрес не совпадает.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        IPNotMatch = 2,
    }
    
    /// <summary>
    /// Перечисление на статусы получения секрета.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GetSecretDetailsResult", Namespace="http://schemas.datacontract.org/2004/07/ApplicationCredentialsBrokerInterface.Mode" +
        "ls")]
    public enum GetSecretDetailsResult : int {
        
        /// <summary>
        /// Нормальный успешный статус операции.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        /// <summary>
        /// Указанный AccessToken не найден.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        AccessTokenNotFound = 1,
        
        /// <summary>
        /// Срок жизни AccessToken истек.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        AccessTokenExpired = 2,
        
        /// <summary>
        /// IP адрес не совпадает.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        IPNotMatch = 3,
        
        /// <summary>
        /// Секрет не найден.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        SecretNotFound = 4,
        
        /// <summary>
        /// Доступ к секрету запрещен.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        SecretAccessDenied = 5,
    }
}
