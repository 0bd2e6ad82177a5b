// Stand-in for the Application Framework web service (the real one can't be had): the service side of the
// contract that AFCoreLib's generated client calls, with the same actions, names and data contracts.
using System;
using System.ServiceModel;
using AFCoreLib.ApplicationFrameworkService;

namespace ApplicationFrameworkService
{
    [ServiceContract(Name = "IApplicationFrameworkService", Namespace = "http://tempuri.org/")]
    public interface IApplicationFrameworkService
    {
        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/Online", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/OnlineResponse")]
        bool Online(ApplicationFrameworkServicePlatformType platformType, int versionNumber);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/Login", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/LoginResponse")]
        AFLoginDTO Login(string emailAddress, string password);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/ValidateSession", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/ValidateSessionResponse")]
        bool ValidateSession(string token);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/RecordFeatureUsage", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/RecordFeatureUsageResponse")]
        void RecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/SynchronisePhase1", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/SynchronisePhase1Response")]
        PageSummaryDTO[] SynchronisePhase1(string token, Guid[] appIds);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/SynchronisePhase2", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/SynchronisePhase2Response")]
        PageSyncDTO SynchronisePhase2(string token, PageDTO[] copyToServer, int[] deleteFromServer, int[] copyToLocal);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/GetDocumentSummaries", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/GetDocumentSummariesResponse")]
        DocumentSummaryDTO[] GetDocumentSummaries(string token, int[] documentIds);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/QueryTemplateDocument", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/QueryTemplateDocumentResponse")]
        TemplateDocumentDTO QueryTemplateDocument(string token, int documentId);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/BeginUploadTemplateDocument", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/BeginUploadTemplateDocumentResponse")]
        TemplateDocumentUploadDTO BeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/EndUploadTemplateDocument", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/EndUploadTemplateDocumentResponse")]
        string EndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl);

        [OperationContract(Action = "http://tempuri.org/IApplicationFrameworkService/RevertTemplateDocument", ReplyAction = "http://tempuri.org/IApplicationFrameworkService/RevertTemplateDocumentResponse")]
        TemplateDocumentDTO RevertTemplateDocument(string token, int documentId);
    }
}
