/*
 * WCF service contract for the credentials broker, in which each operation has a synchronous
 * method and a Task-returning twin with the same parameters. Only the synchronous methods declare
 * GenericFault as a fault contract. Token and secret lookups return a tuple of a status enum and a
 * string, and the access token returned by GetAccessToken is what GetSecretDetails takes as its
 * first argument.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using ApplicationCredentialsBrokerInterface.Models;
using Shared.Module;

namespace ApplicationCredentialsBrokerInterface;

[ServiceContract]
public interface IApplicationCredentialsBroker
{
    /// <summary>
    /// Returns a GetAccessTokenResult status together with the token string; the statuses cover a
    /// refresh token that is not found and an address that does not match.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    (GetAccessTokenResult result, string accessToken)
        GetAccessToken(string refreshToken, string clientAddress);

    [OperationContract]
    Task<(GetAccessTokenResult result, string accessToken)>
        GetAccessTokenAsync(string refreshToken, string clientAddress);

    /// <summary>
    /// The id selects the secret; the status tells apart an unknown or expired token, an address
    /// mismatch, a missing secret and denied access.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    (GetSecretDetailsResult result, string secretPassword)
        GetSecretDetails(string accessToken, Int32 id, string clientAddress);

    [OperationContract]
    Task<(GetSecretDetailsResult result, string secretPassword)>
        GetSecretDetailsAsync(string accessToken, Int32 id, string clientAddress);

    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    void VerifyPassword(VerifyPasswordRequestDto verifyPasswordRequest);

    [OperationContract]
    Task VerifyPasswordAsync(VerifyPasswordRequestDto verifyPasswordRequest);

    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    void ChangeAdminPassword(ChangeAdminPasswordRequestDto changeAdminPasswordRequest);

    [OperationContract]
    Task ChangeAdminPasswordAsync(ChangeAdminPasswordRequestDto changeAdminPasswordRequest);

    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    string CreateCancellationToken(string tag);

    [OperationContract]
    Task<string> CreateCancellationTokenAsync(string tag);

    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    void CancelRequest(string token, string tag);

    [OperationContract]
    Task CancelRequestAsync(string token, string tag);
        
    [OperationContract]
    [FaultContract(typeof(GenericFault))]
    string AuthenticateByAccessToken(AccessTokenLoginRequestDto request);

    [OperationContract]
    Task<string> AuthenticateByAccessTokenAsync(AccessTokenLoginRequestDto request);
}
