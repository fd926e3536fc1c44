using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace BelreNia.localhost
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName="localhost.IRtdService")]
    public interface IRtdService
    {
        [OperationContract(Action="http://tempuri.org/IRtdService/UserLogin", ReplyAction="http://tempuri.org/IRtdService/UserLoginResponse")]
        string UserLogin(string UserAccount, string Password);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/UserLogin", ReplyAction="http://tempuri.org/IRtdService/UserLoginResponse")]
        System.Threading.Tasks.Task<string> UserLoginAsync(string UserAccount, string Password);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/UserLog", ReplyAction="http://tempuri.org/IRtdService/UserLogResponse")]
        void UserLog(string UserAccount, string MAC, string Status, string Info, System.DateTime MsgTime);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/UserLog", ReplyAction="http://tempuri.org/IRtdService/UserLogResponse")]
        System.Threading.Tasks.Task UserLogAsync(string UserAccount, string MAC, string Status, string Info, System.DateTime MsgTime);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetAllContractField", ReplyAction="http://tempuri.org/IRtdService/GetAllContractFieldResponse")]
        string GetAllContractField(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetAllContractField", ReplyAction="http://tempuri.org/IRtdService/GetAllContractFieldResponse")]
        System.Threading.Tasks.Task<string> GetAllContractFieldAsync(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetUserContractField", ReplyAction="http://tempuri.org/IRtdService/GetUserContractFieldResponse")]
        string GetUserContractField(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetUserContractField", ReplyAction="http://tempuri.org/IRtdService/GetUserContractFieldResponse")]
        System.Threading.Tasks.Task<string> GetUserContractFieldAsync(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetVaildContract", ReplyAction="http://tempuri.org/IRtdService/GetVaildContractResponse")]
        string GetVaildContract(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetVaildContract", ReplyAction="http://tempuri.org/IRtdService/GetVaildContractResponse")]
        System.Threading.Tasks.Task<string> GetVaildContractAsync(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetVersion", ReplyAction="http://tempuri.org/IRtdService/GetVersionResponse")]
        byte[] GetVersion(string VersionCode);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetVersion", ReplyAction="http://tempuri.org/IRtdService/GetVersionResponse")]
        System.Threading.Tasks.Task<byte[]> GetVersionAsync(string VersionCode);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetUrl", ReplyAction="http://tempuri.org/IRtdService/GetUrlResponse")]
        string GetUrl(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetUrl", ReplyAction="http://tempuri.org/IRtdService/GetUrlResponse")]
        System.Threading.Tasks.Task<string> GetUrlAsync(string UserAccount);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetSubMktCompData", ReplyAction="http://tempuri.org/IRtdService/GetSubMktCompDataResponse")]
        byte[] GetSubMktCompData(string UserAccount, string RequestId, System.Collections.Generic.List<string> SubscribedContract);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetSubMktCompData", ReplyAction="http://tempuri.org/IRtdService/GetSubMktCompDataResponse")]
        System.Threading.Tasks.Task<byte[]> GetSubMktCompDataAsync(string UserAccount, string RequestId, System.Collections.Generic.List<string> SubscribedContract);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetContractCompData", ReplyAction="http://tempuri.org/IRtdService/GetContractCompDataResponse")]
        byte[] GetContractCompData(string UserAccount, string RequestId);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetContractCompData", ReplyAction="http://tempuri.org/IRtdService/GetContractCompDataResponse")]
        System.Threading.Tasks.Task<byte[]> GetContractCompDataAsync(string UserAccount, string RequestId);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetContractData", ReplyAction="http://tempuri.org/IRtdService/GetContractDataResponse")]
        System.Collections.Generic.Dictionary<string, string> GetContractData(string UserAccount, string RequestId);
        
        [OperationContract(Action="http://tempuri.org/IRtdService/GetContractData", ReplyAction="http://tempuri.org/IRtdService/GetContractDataResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> GetContractDataAsync(string UserAccount, string RequestId);
    }
}
