using System;
using System.Runtime.Serialization;
using static System.String;

namespace Shared.Module;

/// <summary>
/// Перечисление на статусы ошибок.
/// </summary>
[global::System.Runtime.Serialization.DataContractAttribute(Name="GenericFaultStatus", Namespace="http://schemas.datacontract.org/2004/07/Shared.Module")]
public enum GenericFaultStatus : int {
        
    /// <summary>
    /// Общая ошибка.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    Generic = 0,
        
    /// <summary>
    /// Пользователь не авторизован для выполнения указанного действия.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    Unauthorized = 1,

    /// <summary>
    /// Срок жизни токена истек
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    Expired = 2,

    /// <summary>
    /// Ошибка исключения
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    InvalidOperationException = 3,

    /// <summary>
    /// Невозможно установить соединение с сервисом.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NoConnection = 4,
        
    /// <summary>
    /// Невозможно установить соединение с SQL-сервером.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NoSqlConnection = 5,

    /// <summary>
    /// Отсутствует необходимая лицензия.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NoEnterpriseLicense = 6,

    /// <summary>
    /// Действия, которые задействованы в запросе не разрешены в демо-версии продукта.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    DemoRights = 7,

    /// <summary>
    /// Дубликат уже существующей сущности.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    Duplicate = 8,

    /// <summary>
    /// Неизвестный архив.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    ArchiveIsUnknown = 9,

    /// <summary>
    /// Обнаружены битые данные сессии.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    CorruptedSessionData = 10,

    /// <summary>
    /// Некорректный мастер-сертификат.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    InvalidMasterCertificate = 11,

    /// <summary>
    /// Правила администрирования Active Directory
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    ActiveDirectoryAdminRules = 12,

    /// <summary>
    /// Невозможно получить доступ к разделяемой папке.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    IOPermissionDenied = 13,

    /// <summary>
    /// Пользователь содержится более чем в одной группе.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    UserContainedInMoreThanOneGroup = 14,

    /// <summary>
    /// Ошибка в клиентской программе.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    ClientRpcError = 15,

    /// <summary>
    /// Ошибка в клиентской программе: время выполнения истекло.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    ClientTimeout = 16,

    /// <summary>
    /// Агент на компьютере недоступен.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    ClientOffline = 17,

    /// <summary>
    /// Превышен лимит выбранных элементов.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    TooManyRows = 18,

    /// <summary>
    /// Действие не разрешено.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NotAllowedAction = 19,

    /// <summary>
    /// Не выбраны компьютеры.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NoClientsSelected = 20,

    /// <summary>
    /// Нет выбранных активностей.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    NoActivitiesSelected = 21,

    /// <summary>
    /// Неверный пароль.
    /// </summary>
    [global::System.Runtime.Serialization.EnumMemberAttribute()]
    IncorrectPassword = 22,
}
