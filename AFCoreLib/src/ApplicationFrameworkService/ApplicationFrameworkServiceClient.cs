namespace AFCoreLib.ApplicationFrameworkService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ApplicationFrameworkServiceClient : System.ServiceModel.ClientBase<IApplicationFrameworkService>, IApplicationFrameworkService {
        
        private BeginOperationDelegate onBeginOnlineDelegate;
        
        private EndOperationDelegate onEndOnlineDelegate;
        
        private System.Threading.SendOrPostCallback onOnlineCompletedDelegate;
        
        private BeginOperationDelegate onBeginLoginDelegate;
        
        private EndOperationDelegate onEndLoginDelegate;
        
        private System.Threading.SendOrPostCallback onLoginCompletedDelegate;
        
        private BeginOperationDelegate onBeginValidateSessionDelegate;
        
        private EndOperationDelegate onEndValidateSessionDelegate;
        
        private System.Threading.SendOrPostCallback onValidateSessionCompletedDelegate;
        
        private BeginOperationDelegate onBeginRecordFeatureUsageDelegate;
        
        private EndOperationDelegate onEndRecordFeatureUsageDelegate;
        
        private System.Threading.SendOrPostCallback onRecordFeatureUsageCompletedDelegate;
        
        private BeginOperationDelegate onBeginSynchronisePhase1Delegate;
        
        private EndOperationDelegate onEndSynchronisePhase1Delegate;
        
        private System.Threading.SendOrPostCallback onSynchronisePhase1CompletedDelegate;
        
        private BeginOperationDelegate onBeginSynchronisePhase2Delegate;
        
        private EndOperationDelegate onEndSynchronisePhase2Delegate;
        
        private System.Threading.SendOrPostCallback onSynchronisePhase2CompletedDelegate;
        
        private BeginOperationDelegate onBeginGetDocumentSummariesDelegate;
        
        private EndOperationDelegate onEndGetDocumentSummariesDelegate;
        
        private System.Threading.SendOrPostCallback onGetDocumentSummariesCompletedDelegate;
        
        private BeginOperationDelegate onBeginQueryTemplateDocumentDelegate;
        
        private EndOperationDelegate onEndQueryTemplateDocumentDelegate;
        
        private System.Threading.SendOrPostCallback onQueryTemplateDocumentCompletedDelegate;
        
        private BeginOperationDelegate onBeginBeginUploadTemplateDocumentDelegate;
        
        private EndOperationDelegate onEndBeginUploadTemplateDocumentDelegate;
        
        private System.Threading.SendOrPostCallback onBeginUploadTemplateDocumentCompletedDelegate;
        
        private BeginOperationDelegate onBeginEndUploadTemplateDocumentDelegate;
        
        private EndOperationDelegate onEndEndUploadTemplateDocumentDelegate;
        
        private System.Threading.SendOrPostCallback onEndUploadTemplateDocumentCompletedDelegate;
        
        private BeginOperationDelegate onBeginRevertTemplateDocumentDelegate;
        
        private EndOperationDelegate onEndRevertTemplateDocumentDelegate;
        
        private System.Threading.SendOrPostCallback onRevertTemplateDocumentCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public ApplicationFrameworkServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(ApplicationFrameworkServiceClient.GetBindingForEndpoint(endpointConfiguration), ApplicationFrameworkServiceClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public ApplicationFrameworkServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ApplicationFrameworkServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        public ApplicationFrameworkServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ApplicationFrameworkServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
        }
        
        public ApplicationFrameworkServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
            
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<OnlineCompletedEventArgs> OnlineCompleted;
        
        public event System.EventHandler<LoginCompletedEventArgs> LoginCompleted;
        
        public event System.EventHandler<ValidateSessionCompletedEventArgs> ValidateSessionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> RecordFeatureUsageCompleted;
        
        public event System.EventHandler<SynchronisePhase1CompletedEventArgs> SynchronisePhase1Completed;
        
        public event System.EventHandler<SynchronisePhase2CompletedEventArgs> SynchronisePhase2Completed;
        
        public event System.EventHandler<GetDocumentSummariesCompletedEventArgs> GetDocumentSummariesCompleted;
        
        public event System.EventHandler<QueryTemplateDocumentCompletedEventArgs> QueryTemplateDocumentCompleted;
        
        public event System.EventHandler<BeginUploadTemplateDocumentCompletedEventArgs> BeginUploadTemplateDocumentCompleted;
        
        public event System.EventHandler<EndUploadTemplateDocumentCompletedEventArgs> EndUploadTemplateDocumentCompleted;
        
        public event System.EventHandler<RevertTemplateDocumentCompletedEventArgs> RevertTemplateDocumentCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginOnline(ApplicationFrameworkServicePlatformType platformType, int versionNumber, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOnline(platformType, versionNumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IApplicationFrameworkService.EndOnline(System.IAsyncResult result) {
            return base.Channel.EndOnline(result);
        }

        private System.IAsyncResult OnBeginOnline(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ApplicationFrameworkServicePlatformType platformType = ((ApplicationFrameworkServicePlatformType)(inValues[0]));
            int versionNumber = ((int)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginOnline(platformType, versionNumber, callback, asyncState);
        }
        
        private object[] OnEndOnline(System.IAsyncResult result) {
            bool retVal = ((IApplicationFrameworkService)(this)).EndOnline(result);
            return new object[] {
                    retVal};
        }
        
        private void OnOnlineCompleted(object state) {
            if ((this.OnlineCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OnlineCompleted(this, new OnlineCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OnlineAsync(ApplicationFrameworkServicePlatformType platformType, int versionNumber) {
            this.OnlineAsync(platformType, versionNumber, null);
        }
        
        public void OnlineAsync(ApplicationFrameworkServicePlatformType platformType, int versionNumber, object userState) {
            if ((this.onBeginOnlineDelegate == null)) {
                this.onBeginOnlineDelegate = new BeginOperationDelegate(this.OnBeginOnline);
            }
            if ((this.onEndOnlineDelegate == null)) {
                this.onEndOnlineDelegate = new EndOperationDelegate(this.OnEndOnline);
            }
            if ((this.onOnlineCompletedDelegate == null)) {
                this.onOnlineCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOnlineCompleted);
            }
            base.InvokeAsync(this.onBeginOnlineDelegate, new object[] {
                        platformType,
                        versionNumber}, this.onEndOnlineDelegate, this.onOnlineCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginLogin(string emailAddress, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogin(emailAddress, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AFLoginDTO IApplicationFrameworkService.EndLogin(System.IAsyncResult result) {
            return base.Channel.EndLogin(result);
        }

        private System.IAsyncResult OnBeginLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string emailAddress = ((string)(inValues[0]));
            string password = ((string)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginLogin(emailAddress, password, callback, asyncState);
        }
        
        private object[] OnEndLogin(System.IAsyncResult result) {
            AFLoginDTO retVal = ((IApplicationFrameworkService)(this)).EndLogin(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLoginCompleted(object state) {
            if ((this.LoginCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LoginCompleted(this, new LoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginAsync(string emailAddress, string password) {
            this.LoginAsync(emailAddress, password, null);
        }
        
        public void LoginAsync(string emailAddress, string password, object userState) {
            if ((this.onBeginLoginDelegate == null)) {
                this.onBeginLoginDelegate = new BeginOperationDelegate(this.OnBeginLogin);
            }
            if ((this.onEndLoginDelegate == null)) {
                this.onEndLoginDelegate = new EndOperationDelegate(this.OnEndLogin);
            }
            if ((this.onLoginCompletedDelegate == null)) {
                this.onLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginCompleted);
            }
            base.InvokeAsync(this.onBeginLoginDelegate, new object[] {
                        emailAddress,
                        password}, this.onEndLoginDelegate, this.onLoginCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginValidateSession(string token, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginValidateSession(token, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IApplicationFrameworkService.EndValidateSession(System.IAsyncResult result) {
            return base.Channel.EndValidateSession(result);
        }

        private System.IAsyncResult OnBeginValidateSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            return ((IApplicationFrameworkService)(this)).BeginValidateSession(token, callback, asyncState);
        }
        
        private object[] OnEndValidateSession(System.IAsyncResult result) {
            bool retVal = ((IApplicationFrameworkService)(this)).EndValidateSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnValidateSessionCompleted(object state) {
            if ((this.ValidateSessionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ValidateSessionCompleted(this, new ValidateSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ValidateSessionAsync(string token) {
            this.ValidateSessionAsync(token, null);
        }
        
        public void ValidateSessionAsync(string token, object userState) {
            if ((this.onBeginValidateSessionDelegate == null)) {
                this.onBeginValidateSessionDelegate = new BeginOperationDelegate(this.OnBeginValidateSession);
            }
            if ((this.onEndValidateSessionDelegate == null)) {
                this.onEndValidateSessionDelegate = new EndOperationDelegate(this.OnEndValidateSession);
            }
            if ((this.onValidateSessionCompletedDelegate == null)) {
                this.onValidateSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnValidateSessionCompleted);
            }
            base.InvokeAsync(this.onBeginValidateSessionDelegate, new object[] {
                        token}, this.onEndValidateSessionDelegate, this.onValidateSessionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginRecordFeatureUsage(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.Collections.ObjectModel.ObservableCollection<int> featureCodes, System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRecordFeatureUsage(token, appIds, featureCodes, dateTimes, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IApplicationFrameworkService.EndRecordFeatureUsage(System.IAsyncResult result) {
            base.Channel.EndRecordFeatureUsage(result);
        }

        private System.IAsyncResult OnBeginRecordFeatureUsage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds = ((System.Collections.ObjectModel.ObservableCollection<System.Guid>)(inValues[1]));
            System.Collections.ObjectModel.ObservableCollection<int> featureCodes = ((System.Collections.ObjectModel.ObservableCollection<int>)(inValues[2]));
            System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes = ((System.Collections.ObjectModel.ObservableCollection<System.DateTime>)(inValues[3]));
            return ((IApplicationFrameworkService)(this)).BeginRecordFeatureUsage(token, appIds, featureCodes, dateTimes, callback, asyncState);
        }
        
        private object[] OnEndRecordFeatureUsage(System.IAsyncResult result) {
            ((IApplicationFrameworkService)(this)).EndRecordFeatureUsage(result);
            return null;
        }
        
        private void OnRecordFeatureUsageCompleted(object state) {
            if ((this.RecordFeatureUsageCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RecordFeatureUsageCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RecordFeatureUsageAsync(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.Collections.ObjectModel.ObservableCollection<int> featureCodes, System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes) {
            this.RecordFeatureUsageAsync(token, appIds, featureCodes, dateTimes, null);
        }
        
        public void RecordFeatureUsageAsync(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.Collections.ObjectModel.ObservableCollection<int> featureCodes, System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes, object userState) {
            if ((this.onBeginRecordFeatureUsageDelegate == null)) {
                this.onBeginRecordFeatureUsageDelegate = new BeginOperationDelegate(this.OnBeginRecordFeatureUsage);
            }
            if ((this.onEndRecordFeatureUsageDelegate == null)) {
                this.onEndRecordFeatureUsageDelegate = new EndOperationDelegate(this.OnEndRecordFeatureUsage);
            }
            if ((this.onRecordFeatureUsageCompletedDelegate == null)) {
                this.onRecordFeatureUsageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRecordFeatureUsageCompleted);
            }
            base.InvokeAsync(this.onBeginRecordFeatureUsageDelegate, new object[] {
                        token,
                        appIds,
                        featureCodes,
                        dateTimes}, this.onEndRecordFeatureUsageDelegate, this.onRecordFeatureUsageCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginSynchronisePhase1(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSynchronisePhase1(token, appIds, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO> IApplicationFrameworkService.EndSynchronisePhase1(System.IAsyncResult result) {
            return base.Channel.EndSynchronisePhase1(result);
        }

        private System.IAsyncResult OnBeginSynchronisePhase1(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds = ((System.Collections.ObjectModel.ObservableCollection<System.Guid>)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginSynchronisePhase1(token, appIds, callback, asyncState);
        }
        
        private object[] OnEndSynchronisePhase1(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO> retVal = ((IApplicationFrameworkService)(this)).EndSynchronisePhase1(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSynchronisePhase1Completed(object state) {
            if ((this.SynchronisePhase1Completed != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SynchronisePhase1Completed(this, new SynchronisePhase1CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SynchronisePhase1Async(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds) {
            this.SynchronisePhase1Async(token, appIds, null);
        }
        
        public void SynchronisePhase1Async(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, object userState) {
            if ((this.onBeginSynchronisePhase1Delegate == null)) {
                this.onBeginSynchronisePhase1Delegate = new BeginOperationDelegate(this.OnBeginSynchronisePhase1);
            }
            if ((this.onEndSynchronisePhase1Delegate == null)) {
                this.onEndSynchronisePhase1Delegate = new EndOperationDelegate(this.OnEndSynchronisePhase1);
            }
            if ((this.onSynchronisePhase1CompletedDelegate == null)) {
                this.onSynchronisePhase1CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSynchronisePhase1Completed);
            }
            base.InvokeAsync(this.onBeginSynchronisePhase1Delegate, new object[] {
                        token,
                        appIds}, this.onEndSynchronisePhase1Delegate, this.onSynchronisePhase1CompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginSynchronisePhase2(string token, System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer, System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer, System.Collections.ObjectModel.ObservableCollection<int> copyToLocal, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSynchronisePhase2(token, copyToServer, deleteFromServer, copyToLocal, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PageSyncDTO IApplicationFrameworkService.EndSynchronisePhase2(System.IAsyncResult result) {
            return base.Channel.EndSynchronisePhase2(result);
        }

        private System.IAsyncResult OnBeginSynchronisePhase2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer = ((System.Collections.ObjectModel.ObservableCollection<PageDTO>)(inValues[1]));
            System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer = ((System.Collections.ObjectModel.ObservableCollection<int>)(inValues[2]));
            System.Collections.ObjectModel.ObservableCollection<int> copyToLocal = ((System.Collections.ObjectModel.ObservableCollection<int>)(inValues[3]));
            return ((IApplicationFrameworkService)(this)).BeginSynchronisePhase2(token, copyToServer, deleteFromServer, copyToLocal, callback, asyncState);
        }
        
        private object[] OnEndSynchronisePhase2(System.IAsyncResult result) {
            PageSyncDTO retVal = ((IApplicationFrameworkService)(this)).EndSynchronisePhase2(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSynchronisePhase2Completed(object state) {
            if ((this.SynchronisePhase2Completed != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SynchronisePhase2Completed(this, new SynchronisePhase2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SynchronisePhase2Async(string token, System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer, System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer, System.Collections.ObjectModel.ObservableCollection<int> copyToLocal) {
            this.SynchronisePhase2Async(token, copyToServer, deleteFromServer, copyToLocal, null);
        }
        
        public void SynchronisePhase2Async(string token, System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer, System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer, System.Collections.ObjectModel.ObservableCollection<int> copyToLocal, object userState) {
            if ((this.onBeginSynchronisePhase2Delegate == null)) {
                this.onBeginSynchronisePhase2Delegate = new BeginOperationDelegate(this.OnBeginSynchronisePhase2);
            }
            if ((this.onEndSynchronisePhase2Delegate == null)) {
                this.onEndSynchronisePhase2Delegate = new EndOperationDelegate(this.OnEndSynchronisePhase2);
            }
            if ((this.onSynchronisePhase2CompletedDelegate == null)) {
                this.onSynchronisePhase2CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSynchronisePhase2Completed);
            }
            base.InvokeAsync(this.onBeginSynchronisePhase2Delegate, new object[] {
                        token,
                        copyToServer,
                        deleteFromServer,
                        copyToLocal}, this.onEndSynchronisePhase2Delegate, this.onSynchronisePhase2CompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginGetDocumentSummaries(string token, System.Collections.ObjectModel.ObservableCollection<int> documentIds, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetDocumentSummaries(token, documentIds, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO> IApplicationFrameworkService.EndGetDocumentSummaries(System.IAsyncResult result) {
            return base.Channel.EndGetDocumentSummaries(result);
        }

        private System.IAsyncResult OnBeginGetDocumentSummaries(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            System.Collections.ObjectModel.ObservableCollection<int> documentIds = ((System.Collections.ObjectModel.ObservableCollection<int>)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginGetDocumentSummaries(token, documentIds, callback, asyncState);
        }
        
        private object[] OnEndGetDocumentSummaries(System.IAsyncResult result) {
            System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO> retVal = ((IApplicationFrameworkService)(this)).EndGetDocumentSummaries(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetDocumentSummariesCompleted(object state) {
            if ((this.GetDocumentSummariesCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetDocumentSummariesCompleted(this, new GetDocumentSummariesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetDocumentSummariesAsync(string token, System.Collections.ObjectModel.ObservableCollection<int> documentIds) {
            this.GetDocumentSummariesAsync(token, documentIds, null);
        }
        
        public void GetDocumentSummariesAsync(string token, System.Collections.ObjectModel.ObservableCollection<int> documentIds, object userState) {
            if ((this.onBeginGetDocumentSummariesDelegate == null)) {
                this.onBeginGetDocumentSummariesDelegate = new BeginOperationDelegate(this.OnBeginGetDocumentSummaries);
            }
            if ((this.onEndGetDocumentSummariesDelegate == null)) {
                this.onEndGetDocumentSummariesDelegate = new EndOperationDelegate(this.OnEndGetDocumentSummaries);
            }
            if ((this.onGetDocumentSummariesCompletedDelegate == null)) {
                this.onGetDocumentSummariesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDocumentSummariesCompleted);
            }
            base.InvokeAsync(this.onBeginGetDocumentSummariesDelegate, new object[] {
                        token,
                        documentIds}, this.onEndGetDocumentSummariesDelegate, this.onGetDocumentSummariesCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginQueryTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginQueryTemplateDocument(token, documentId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TemplateDocumentDTO IApplicationFrameworkService.EndQueryTemplateDocument(System.IAsyncResult result) {
            return base.Channel.EndQueryTemplateDocument(result);
        }

        private System.IAsyncResult OnBeginQueryTemplateDocument(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            int documentId = ((int)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginQueryTemplateDocument(token, documentId, callback, asyncState);
        }
        
        private object[] OnEndQueryTemplateDocument(System.IAsyncResult result) {
            TemplateDocumentDTO retVal = ((IApplicationFrameworkService)(this)).EndQueryTemplateDocument(result);
            return new object[] {
                    retVal};
        }
        
        private void OnQueryTemplateDocumentCompleted(object state) {
            if ((this.QueryTemplateDocumentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.QueryTemplateDocumentCompleted(this, new QueryTemplateDocumentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void QueryTemplateDocumentAsync(string token, int documentId) {
            this.QueryTemplateDocumentAsync(token, documentId, null);
        }
        
        public void QueryTemplateDocumentAsync(string token, int documentId, object userState) {
            if ((this.onBeginQueryTemplateDocumentDelegate == null)) {
                this.onBeginQueryTemplateDocumentDelegate = new BeginOperationDelegate(this.OnBeginQueryTemplateDocument);
            }
            if ((this.onEndQueryTemplateDocumentDelegate == null)) {
                this.onEndQueryTemplateDocumentDelegate = new EndOperationDelegate(this.OnEndQueryTemplateDocument);
            }
            if ((this.onQueryTemplateDocumentCompletedDelegate == null)) {
                this.onQueryTemplateDocumentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnQueryTemplateDocumentCompleted);
            }
            base.InvokeAsync(this.onBeginQueryTemplateDocumentDelegate, new object[] {
                        token,
                        documentId}, this.onEndQueryTemplateDocumentDelegate, this.onQueryTemplateDocumentCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginBeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginBeginUploadTemplateDocument(token, documentId, filenameWithExtension, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TemplateDocumentUploadDTO IApplicationFrameworkService.EndBeginUploadTemplateDocument(System.IAsyncResult result) {
            return base.Channel.EndBeginUploadTemplateDocument(result);
        }

        private System.IAsyncResult OnBeginBeginUploadTemplateDocument(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            int documentId = ((int)(inValues[1]));
            string filenameWithExtension = ((string)(inValues[2]));
            return ((IApplicationFrameworkService)(this)).BeginBeginUploadTemplateDocument(token, documentId, filenameWithExtension, callback, asyncState);
        }
        
        private object[] OnEndBeginUploadTemplateDocument(System.IAsyncResult result) {
            TemplateDocumentUploadDTO retVal = ((IApplicationFrameworkService)(this)).EndBeginUploadTemplateDocument(result);
            return new object[] {
                    retVal};
        }
        
        private void OnBeginUploadTemplateDocumentCompleted(object state) {
            if ((this.BeginUploadTemplateDocumentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.BeginUploadTemplateDocumentCompleted(this, new BeginUploadTemplateDocumentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void BeginUploadTemplateDocumentAsync(string token, int documentId, string filenameWithExtension) {
            this.BeginUploadTemplateDocumentAsync(token, documentId, filenameWithExtension, null);
        }
        
        public void BeginUploadTemplateDocumentAsync(string token, int documentId, string filenameWithExtension, object userState) {
            if ((this.onBeginBeginUploadTemplateDocumentDelegate == null)) {
                this.onBeginBeginUploadTemplateDocumentDelegate = new BeginOperationDelegate(this.OnBeginBeginUploadTemplateDocument);
            }
            if ((this.onEndBeginUploadTemplateDocumentDelegate == null)) {
                this.onEndBeginUploadTemplateDocumentDelegate = new EndOperationDelegate(this.OnEndBeginUploadTemplateDocument);
            }
            if ((this.onBeginUploadTemplateDocumentCompletedDelegate == null)) {
                this.onBeginUploadTemplateDocumentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnBeginUploadTemplateDocumentCompleted);
            }
            base.InvokeAsync(this.onBeginBeginUploadTemplateDocumentDelegate, new object[] {
                        token,
                        documentId,
                        filenameWithExtension}, this.onEndBeginUploadTemplateDocumentDelegate, this.onBeginUploadTemplateDocumentCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginEndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginEndUploadTemplateDocument(token, documentId, temporaryUploadBlobUrl, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IApplicationFrameworkService.EndEndUploadTemplateDocument(System.IAsyncResult result) {
            return base.Channel.EndEndUploadTemplateDocument(result);
        }

        private System.IAsyncResult OnBeginEndUploadTemplateDocument(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            int documentId = ((int)(inValues[1]));
            string temporaryUploadBlobUrl = ((string)(inValues[2]));
            return ((IApplicationFrameworkService)(this)).BeginEndUploadTemplateDocument(token, documentId, temporaryUploadBlobUrl, callback, asyncState);
        }
        
        private object[] OnEndEndUploadTemplateDocument(System.IAsyncResult result) {
            string retVal = ((IApplicationFrameworkService)(this)).EndEndUploadTemplateDocument(result);
            return new object[] {
                    retVal};
        }
        
        private void OnEndUploadTemplateDocumentCompleted(object state) {
            if ((this.EndUploadTemplateDocumentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.EndUploadTemplateDocumentCompleted(this, new EndUploadTemplateDocumentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void EndUploadTemplateDocumentAsync(string token, int documentId, string temporaryUploadBlobUrl) {
            this.EndUploadTemplateDocumentAsync(token, documentId, temporaryUploadBlobUrl, null);
        }
        
        public void EndUploadTemplateDocumentAsync(string token, int documentId, string temporaryUploadBlobUrl, object userState) {
            if ((this.onBeginEndUploadTemplateDocumentDelegate == null)) {
                this.onBeginEndUploadTemplateDocumentDelegate = new BeginOperationDelegate(this.OnBeginEndUploadTemplateDocument);
            }
            if ((this.onEndEndUploadTemplateDocumentDelegate == null)) {
                this.onEndEndUploadTemplateDocumentDelegate = new EndOperationDelegate(this.OnEndEndUploadTemplateDocument);
            }
            if ((this.onEndUploadTemplateDocumentCompletedDelegate == null)) {
                this.onEndUploadTemplateDocumentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnEndUploadTemplateDocumentCompleted);
            }
            base.InvokeAsync(this.onBeginEndUploadTemplateDocumentDelegate, new object[] {
                        token,
                        documentId,
                        temporaryUploadBlobUrl}, this.onEndEndUploadTemplateDocumentDelegate, this.onEndUploadTemplateDocumentCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IApplicationFrameworkService.BeginRevertTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRevertTemplateDocument(token, documentId, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TemplateDocumentDTO IApplicationFrameworkService.EndRevertTemplateDocument(System.IAsyncResult result) {
            return base.Channel.EndRevertTemplateDocument(result);
        }

        private System.IAsyncResult OnBeginRevertTemplateDocument(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string token = ((string)(inValues[0]));
            int documentId = ((int)(inValues[1]));
            return ((IApplicationFrameworkService)(this)).BeginRevertTemplateDocument(token, documentId, callback, asyncState);
        }
        
        private object[] OnEndRevertTemplateDocument(System.IAsyncResult result) {
            TemplateDocumentDTO retVal = ((IApplicationFrameworkService)(this)).EndRevertTemplateDocument(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRevertTemplateDocumentCompleted(object state) {
            if ((this.RevertTemplateDocumentCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RevertTemplateDocumentCompleted(this, new RevertTemplateDocumentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RevertTemplateDocumentAsync(string token, int documentId) {
            this.RevertTemplateDocumentAsync(token, documentId, null);
        }
        
        public void RevertTemplateDocumentAsync(string token, int documentId, object userState) {
            if ((this.onBeginRevertTemplateDocumentDelegate == null)) {
                this.onBeginRevertTemplateDocumentDelegate = new BeginOperationDelegate(this.OnBeginRevertTemplateDocument);
            }
            if ((this.onEndRevertTemplateDocumentDelegate == null)) {
                this.onEndRevertTemplateDocumentDelegate = new EndOperationDelegate(this.OnEndRevertTemplateDocument);
            }
            if ((this.onRevertTemplateDocumentCompletedDelegate == null)) {
                this.onRevertTemplateDocumentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRevertTemplateDocumentCompleted);
            }
            base.InvokeAsync(this.onBeginRevertTemplateDocumentDelegate, new object[] {
                        token,
                        documentId}, this.onEndRevertTemplateDocumentDelegate, this.onRevertTemplateDocumentCompletedDelegate, userState);
        }

        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }

        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IApplicationFrameworkService CreateChannel() {
            return new ApplicationFrameworkServiceClientChannel(this);
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IApplicationFrameworkService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = ((long)(2147483647));
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpsBinding_IApplicationFrameworkService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = ((long)(2147483647));
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IApplicationFrameworkService)) {
                return new System.ServiceModel.EndpointAddress("http://localhost:8080/Services/ApplicationFrameworkService.svc");
            }
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpsBinding_IApplicationFrameworkService)) {
                return new System.ServiceModel.EndpointAddress("https://localhost:44300/Services/ApplicationFrameworkService.svc");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            BasicHttpBinding_IApplicationFrameworkService,
            
            BasicHttpsBinding_IApplicationFrameworkService,
        }
        
        private class ApplicationFrameworkServiceClientChannel : System.ServiceModel.ClientBase<IApplicationFrameworkService>.ChannelBase<IApplicationFrameworkService>, IApplicationFrameworkService {
            
            public ApplicationFrameworkServiceClientChannel(System.ServiceModel.ClientBase<IApplicationFrameworkService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginOnline(ApplicationFrameworkServicePlatformType platformType, int versionNumber, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = platformType;
                _args[1] = versionNumber;
                System.IAsyncResult _result = base.BeginInvoke("Online", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndOnline(System.IAsyncResult result) {
                object[] _args = new object[0];
                bool _result = ((bool)(base.EndInvoke("Online", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginLogin(string emailAddress, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = emailAddress;
                _args[1] = password;
                System.IAsyncResult _result = base.BeginInvoke("Login", _args, callback, asyncState);
                return _result;
            }
            
            public AFLoginDTO EndLogin(System.IAsyncResult result) {
                object[] _args = new object[0];
                AFLoginDTO _result = ((AFLoginDTO)(base.EndInvoke("Login", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginValidateSession(string token, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = token;
                System.IAsyncResult _result = base.BeginInvoke("ValidateSession", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndValidateSession(System.IAsyncResult result) {
                object[] _args = new object[0];
                bool _result = ((bool)(base.EndInvoke("ValidateSession", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRecordFeatureUsage(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.Collections.ObjectModel.ObservableCollection<int> featureCodes, System.Collections.ObjectModel.ObservableCollection<System.DateTime> dateTimes, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = token;
                _args[1] = appIds;
                _args[2] = featureCodes;
                _args[3] = dateTimes;
                System.IAsyncResult _result = base.BeginInvoke("RecordFeatureUsage", _args, callback, asyncState);
                return _result;
            }
            
            public void EndRecordFeatureUsage(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("RecordFeatureUsage", _args, result);
            }
            
            public System.IAsyncResult BeginSynchronisePhase1(string token, System.Collections.ObjectModel.ObservableCollection<System.Guid> appIds, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = appIds;
                System.IAsyncResult _result = base.BeginInvoke("SynchronisePhase1", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO> EndSynchronisePhase1(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO> _result = ((System.Collections.ObjectModel.ObservableCollection<PageSummaryDTO>)(base.EndInvoke("SynchronisePhase1", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginSynchronisePhase2(string token, System.Collections.ObjectModel.ObservableCollection<PageDTO> copyToServer, System.Collections.ObjectModel.ObservableCollection<int> deleteFromServer, System.Collections.ObjectModel.ObservableCollection<int> copyToLocal, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = token;
                _args[1] = copyToServer;
                _args[2] = deleteFromServer;
                _args[3] = copyToLocal;
                System.IAsyncResult _result = base.BeginInvoke("SynchronisePhase2", _args, callback, asyncState);
                return _result;
            }
            
            public PageSyncDTO EndSynchronisePhase2(System.IAsyncResult result) {
                object[] _args = new object[0];
                PageSyncDTO _result = ((PageSyncDTO)(base.EndInvoke("SynchronisePhase2", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetDocumentSummaries(string token, System.Collections.ObjectModel.ObservableCollection<int> documentIds, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = documentIds;
                System.IAsyncResult _result = base.BeginInvoke("GetDocumentSummaries", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO> EndGetDocumentSummaries(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO> _result = ((System.Collections.ObjectModel.ObservableCollection<DocumentSummaryDTO>)(base.EndInvoke("GetDocumentSummaries", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginQueryTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = documentId;
                System.IAsyncResult _result = base.BeginInvoke("QueryTemplateDocument", _args, callback, asyncState);
                return _result;
            }
            
            public TemplateDocumentDTO EndQueryTemplateDocument(System.IAsyncResult result) {
                object[] _args = new object[0];
                TemplateDocumentDTO _result = ((TemplateDocumentDTO)(base.EndInvoke("QueryTemplateDocument", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginBeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = token;
                _args[1] = documentId;
                _args[2] = filenameWithExtension;
                System.IAsyncResult _result = base.BeginInvoke("BeginUploadTemplateDocument", _args, callback, asyncState);
                return _result;
            }
            
            public TemplateDocumentUploadDTO EndBeginUploadTemplateDocument(System.IAsyncResult result) {
                object[] _args = new object[0];
                TemplateDocumentUploadDTO _result = ((TemplateDocumentUploadDTO)(base.EndInvoke("BeginUploadTemplateDocument", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginEndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = token;
                _args[1] = documentId;
                _args[2] = temporaryUploadBlobUrl;
                System.IAsyncResult _result = base.BeginInvoke("EndUploadTemplateDocument", _args, callback, asyncState);
                return _result;
            }
            
            public string EndEndUploadTemplateDocument(System.IAsyncResult result) {
                object[] _args = new object[0];
                string _result = ((string)(base.EndInvoke("EndUploadTemplateDocument", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRevertTemplateDocument(string token, int documentId, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = token;
                _args[1] = documentId;
                System.IAsyncResult _result = base.BeginInvoke("RevertTemplateDocument", _args, callback, asyncState);
                return _result;
            }
            
            public TemplateDocumentDTO EndRevertTemplateDocument(System.IAsyncResult result) {
                object[] _args = new object[0];
                TemplateDocumentDTO _result = ((TemplateDocumentDTO)(base.EndInvoke("RevertTemplateDocument", _args, result)));
                return _result;
            }
        }
    }
}
