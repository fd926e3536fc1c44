namespace BelreNia.localhost {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class RtdServiceClient : System.ServiceModel.ClientBase<BelreNia.localhost.IRtdService>, BelreNia.localhost.IRtdService {
        
        public RtdServiceClient() {
        }
        
        public RtdServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RtdServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RtdServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RtdServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public string UserLogin(string UserAccount, string Password) {
            return base.Channel.UserLogin(UserAccount, Password);
        }
        
        public System.Threading.Tasks.Task<string> UserLoginAsync(string UserAccount, string Password) {
            return base.Channel.UserLoginAsync(UserAccount, Password);
        }
        
        /// <remarks/>
        public void UserLog(string UserAccount, string MAC, string Status, string Info, System.DateTime MsgTime) {
            base.Channel.UserLog(UserAccount, MAC, Status, Info, MsgTime);
        }
        
        public System.Threading.Tasks.Task UserLogAsync(string UserAccount, string MAC, string Status, string Info, System.DateTime MsgTime) {
            return base.Channel.UserLogAsync(UserAccount, MAC, Status, Info, MsgTime);
        }
        
        /// <remarks/>
        public string GetAllContractField(string UserAccount) {
            return base.Channel.GetAllContractField(UserAccount);
        }
        
        public System.Threading.Tasks.Task<string> GetAllContractFieldAsync(string UserAccount) {
            return base.Channel.GetAllContractFieldAsync(UserAccount);
        }
        
        /// <remarks/>
        public string GetUserContractField(string UserAccount) {
            return base.Channel.GetUserContractField(UserAccount);
        }
        
        public System.Threading.Tasks.Task<string> GetUserContractFieldAsync(string UserAccount) {
            return base.Channel.GetUserContractFieldAsync(UserAccount);
        }
        
        /// <remarks/>
        public string GetVaildContract(string UserAccount) {
            return base.Channel.GetVaildContract(UserAccount);
        }
        
        public System.Threading.Tasks.Task<string> GetVaildContractAsync(string UserAccount) {
            return base.Channel.GetVaildContractAsync(UserAccount);
        }
        
        /// <remarks/>
        public byte[] GetVersion(string VersionCode) {
            return base.Channel.GetVersion(VersionCode);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetVersionAsync(string VersionCode) {
            return base.Channel.GetVersionAsync(VersionCode);
        }
        
        /// <remarks/>
        public string GetUrl(string UserAccount) {
            return base.Channel.GetUrl(UserAccount);
        }
        
        public System.Threading.Tasks.Task<string> GetUrlAsync(string UserAccount) {
            return base.Channel.GetUrlAsync(UserAccount);
        }
        
        /// <remarks/>
        public byte[] GetSubMktCompData(string UserAccount, string RequestId, System.Collections.Generic.List<string> SubscribedContract) {
            return base.Channel.GetSubMktCompData(UserAccount, RequestId, SubscribedContract);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetSubMktCompDataAsync(string UserAccount, string RequestId, System.Collections.Generic.List<string> SubscribedContract) {
            return base.Channel.GetSubMktCompDataAsync(UserAccount, RequestId, SubscribedContract);
        }
        
        /// <remarks/>
        public byte[] GetContractCompData(string UserAccount, string RequestId) {
            return base.Channel.GetContractCompData(UserAccount, RequestId);
        }
        
        public System.Threading.Tasks.Task<byte[]> GetContractCompDataAsync(string UserAccount, string RequestId) {
            return base.Channel.GetContractCompDataAsync(UserAccount, RequestId);
        }
        
        /// <remarks/>
        public System.Collections.Generic.Dictionary<string, string> GetContractData(string UserAccount, string RequestId) {
            return base.Channel.GetContractData(UserAccount, RequestId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetContractDataAsync(string UserAccount, string RequestId) {
            return base.Channel.GetContractDataAsync(UserAccount, RequestId);
        }
    }
}
