namespace AFCoreLib.ApplicationFrameworkService {
    using System.Runtime.Serialization;
    using System;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ApplicationFrameworkService.PlatformType", Namespace="http://schemas.datacontract.org/2004/07/CALDATO.Core.Services")]
    public enum ApplicationFrameworkServicePlatformType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Windows = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        iOS = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OSX = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Android = 3,
    }

}

namespace AFCoreLib.ApplicationFrameworkService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ApplicationFrameworkService.IApplicationFrameworkService")]
    public interface IApplicationFrameworkService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/Online", ReplyAction="http://tempuri.org/IApplicationFrameworkService/OnlineResponse")]
        System.IAsyncResult BeginOnline(AFCoreLib.ApplicationFrameworkService.ApplicationFrameworkServicePlatformType platformType, int versionNumber, System.AsyncCallback callback, object asyncState);
        
        bool EndOnline(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/Login", ReplyAction="http://tempuri.org/IApplicationFrameworkService/LoginResponse")]
        System.IAsyncResult BeginLogin(string emailAddress, string password, System.AsyncCallback callback, object asyncState);
        
        AFLoginDTO EndLogin(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/ValidateSession", ReplyAction="http://tempuri.org/IApplicationFrameworkService/ValidateSessionResponse")]
        System.IAsyncResult BeginValidateSession(string token, System.AsyncCallback callback, object asyncState);
        
        bool EndValidateSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/RecordFeatureUsage", ReplyAction="http://tempuri.org/IApplicationFrameworkService/RecordFeatureUsageResponse")]
        System.IAsyncResult BeginRecordFeatureUsage(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.Collections.ObjectModel.ObservableCollection<int> featureCodes, System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes, System.AsyncCallback callback, object asyncState);
        
        void EndRecordFeatureUsage(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/SynchronisePhase1", ReplyAction="http://tempuri.org/IApplicationFrameworkService/SynchronisePhase1Response")]
        System.IAsyncResult BeginSynchronisePhase1(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO> EndSynchronisePhase1(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/SynchronisePhase2", ReplyAction="http://tempuri.org/IApplicationFrameworkService/SynchronisePhase2Response")]
        System.IAsyncResult BeginSynchronisePhase2(string token, System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer, System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer, System.Collections.ObjectModel.ObservableCollection<int> copyToLocal, System.AsyncCallback callback, object asyncState);
        
        PageSyncDTO EndSynchronisePhase2(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/GetDocumentSummaries", ReplyAction="http://tempuri.org/IApplicationFrameworkService/GetDocumentSummariesResponse")]
        System.IAsyncResult BeginGetDocumentSummaries(string token, System.Collections.ObjectModel.ObservableCollection<int> documentIds, System.AsyncCallback callback, object asyncState);
        
        System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO> EndGetDocumentSummaries(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/QueryTemplateDocument", ReplyAction="http://tempuri.org/IApplicationFrameworkService/QueryTemplateDocumentResponse")]
        System.IAsyncResult BeginQueryTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState);
        
        TemplateDocumentDTO EndQueryTemplateDocument(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/BeginUploadTemplateDocument", ReplyAction="http://tempuri.org/IApplicationFrameworkService/BeginUploadTemplateDocumentResponse")]
        System.IAsyncResult BeginBeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension, System.AsyncCallback callback, object asyncState);
        
        TemplateDocumentUploadDTO EndBeginUploadTemplateDocument(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/EndUploadTemplateDocument", ReplyAction="http://tempuri.org/IApplicationFrameworkService/EndUploadTemplateDocumentResponse")]
        System.IAsyncResult BeginEndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl, System.AsyncCallback callback, object asyncState);
        
        string EndEndUploadTemplateDocument(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IApplicationFrameworkService/RevertTemplateDocument", ReplyAction="http://tempuri.org/IApplicationFrameworkService/RevertTemplateDocumentResponse")]
        System.IAsyncResult BeginRevertTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState);
        
        TemplateDocumentDTO EndRevertTemplateDocument(System.IAsyncResult result);
    }
}
