/*
 * Defines the wire types used to call the credentials broker over WCF. GenericFault is the data
 * contract carried inside typed fault messages. ApplicationCredentialsBrokerClient is a ClientBase
 * proxy, and each of its operations forwards directly to the channel created for
 * IApplicationCredentialsBroker. Every operation comes as a synchronous and a Task-returning pair.
 * The proxy keeps no state of its own beyond what ClientBase holds, so the binding and address
 * chosen at construction decide where every call goes. Callers such as ApiExceptionAttribute read
 * GenericFault.Status to turn broker failures into HTTP status codes.
 */
namespace Shared.Module {
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GenericFault", Namespace="http://schemas.datacontract.org/2004/07/Shared.Module")]
    public class GenericFault : object, global::System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// Holds members that the serializer received but this contract does not declare, so they
        /// survive a round trip.
        /// </summary>
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string MessageField;
        
        /// <summary>
        /// When the message carries no status, this keeps the enum's zero value.
        /// </summary>
        private GenericFaultStatus StatusField;
        
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        /// <summary>
        /// ApiExceptionAttribute maps this value to an HTTP status code. Any value it does not list
        /// becomes 500.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public GenericFaultStatus Status {
            get {
                return this.StatusField;
            }
            set {
                this.StatusField = value;
            }
        }
    }
}
namespace ApplicationCredentialsBrokerInterface {
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ApplicationCredentialsBrokerClient : global::System.ServiceModel.ClientBase<IApplicationCredentialsBroker>, IApplicationCredentialsBroker {
        
        /// <summary>
        /// The parameterless constructor leaves the choice of endpoint to ClientBase's own
        /// defaults.
        /// </summary>
        public ApplicationCredentialsBrokerClient() {
        }
        
        /// <summary>
        /// The binding and address given here fix the channel that every operation below uses.
        /// </summary>
        public ApplicationCredentialsBrokerClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Returns the broker's result together with a string. The old AuthController sends the
        /// string to the caller only when the result is Success.
        /// </summary>
        public (ApplicationCredentialsBrokerInterface.Models.GetAccessTokenResult, string) GetAccessToken(string refreshToken, string clientAddress) {
            return base.Channel.GetAccessToken(refreshToken, clientAddress);
        }
        
        public global::System.Threading.Tasks.Task<(ApplicationCredentialsBrokerInterface.Models.GetAccessTokenResult, string)> GetAccessTokenAsync(string refreshToken, string clientAddress) {
            return base.Channel.GetAccessTokenAsync(refreshToken, clientAddress);
        }
        
        /// <summary>
        /// The old SecretsController passes the string through as raw JSON only when the result is
        /// Success.
        /// </summary>
        public (ApplicationCredentialsBrokerInterface.Models.GetSecretDetailsResult, string) GetSecretDetails(string accessToken, int id, string clientAddress) {
            return base.Channel.GetSecretDetails(accessToken, id, clientAddress);
        }
        
        public global::System.Threading.Tasks.Task<(ApplicationCredentialsBrokerInterface.Models.GetSecretDetailsResult, string)> GetSecretDetailsAsync(string accessToken, int id, string clientAddress) {
            return base.Channel.GetSecretDetailsAsync(accessToken, id, clientAddress);
        }
        
        public void VerifyPassword(ApplicationCredentialsBrokerInterface.Models.VerifyPasswordRequestDto verifyPasswordRequest) {
            base.Channel.VerifyPassword(verifyPasswordRequest);
        }
        
        public global::System.Threading.Tasks.Task VerifyPasswordAsync(ApplicationCredentialsBrokerInterface.Models.VerifyPasswordRequestDto verifyPasswordRequest) {
            return base.Channel.VerifyPasswordAsync(verifyPasswordRequest);
        }
        
        public void ChangeAdminPassword(ApplicationCredentialsBrokerInterface.Models.ChangeAdminPasswordRequestDto changeAdminPasswordRequest) {
            base.Channel.ChangeAdminPassword(changeAdminPasswordRequest);
        }
        
        public global::System.Threading.Tasks.Task ChangeAdminPasswordAsync(ApplicationCredentialsBrokerInterface.Models.ChangeAdminPasswordRequestDto changeAdminPasswordRequest) {
            return base.Channel.ChangeAdminPasswordAsync(changeAdminPasswordRequest);
        }
        
        /// <summary>
        /// Returns a key for the given tag. CancellationAsyncActionFilter later passes the same key
        /// and tag to CancelRequest.
        /// </summary>
        public string CreateCancellationToken(string tag) {
            return base.Channel.CreateCancellationToken(tag);
        }
        
        public global::System.Threading.Tasks.Task<string> CreateCancellationTokenAsync(string tag) {
            return base.Channel.CreateCancellationTokenAsync(tag);
        }
        
        public void CancelRequest(string token, string tag) {
            base.Channel.CancelRequest(token, tag);
        }
        
        public global::System.Threading.Tasks.Task CancelRequestAsync(string token, string tag) {
            return base.Channel.CancelRequestAsync(token, tag);
        }
        
        public string AuthenticateByAccessToken(ApplicationCredentialsBrokerInterface.Models.AccessTokenLoginRequestDto request) {
            return base.Channel.AuthenticateByAccessToken(request);
        }
        
        public global::System.Threading.Tasks.Task<string> AuthenticateByAccessTokenAsync(ApplicationCredentialsBrokerInterface.Models.AccessTokenLoginRequestDto request) {
            return base.Channel.AuthenticateByAccessTokenAsync(request);
        }
    }
}
