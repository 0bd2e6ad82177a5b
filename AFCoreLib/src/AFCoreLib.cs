/*
 * Turns the event-based asynchronous operations of a generated WCF service client into blocking
 * calls. Each public method of ApplicationFramework passes a lambda that starts one async
 * operation to AwaitClient, which builds a fresh client and hands both to WCFAsyncWait.
 * WCFAsyncWait uses reflection to find the client event whose argument type equals the requested
 * completed-args type, and attaches a handler that stores those args and signals a wait handle. It
 * then starts the call, blocks until the signal, detaches the handler and returns the args, whose
 * Result the public method reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using AFCoreLib.ApplicationFrameworkService;

namespace AFCoreLib
{
	public sealed class ApplicationFramework
	{
		/// <summary>
		/// Fixed at construction; picks the beta or release host only when AF_SERVICE_URL is unset.
		/// </summary>
		readonly bool _betaNotRelease;

		public ApplicationFramework(bool betaNotRelease)
		{
			_betaNotRelease = betaNotRelease;
		}

		public bool Online(ApplicationFrameworkServicePlatformType platformType, int versionNumber)
		{
			return AwaitClient<OnlineCompletedEventArgs>(c => c.OnlineAsync(platformType, versionNumber)).Result;
		}

		public AFLoginDTO Login(string emailAddress, string password)
		{
			return AwaitClient<LoginCompletedEventArgs>(c => c.LoginAsync(emailAddress, password)).Result;
		}

		public bool ValidateSession(string token)
		{
			return AwaitClient<ValidateSessionCompletedEventArgs>(c => c.ValidateSessionAsync(token)).Result;
		}

		/// <summary>
		/// Goes through the non-generic AwaitClient, so it waits for completion but returns
		/// nothing. Each array is copied into an ObservableCollection, whose constructor throws
		/// ArgumentNullException on a null array.
		/// </summary>
		public void RecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes)
		{
			AwaitClient(c => c.RecordFeatureUsageAsync(token, new ObservableCollection<Guid>(appIds),
				new ObservableCollection<int>(featureCodes), new ObservableCollection<DateTime>(dateTimes)));
		}

		/// <summary>
		/// The returned collection is copied into a new List so callers get a plain list.
		/// </summary>
		public List<PageSummaryDTO> SynchronisePhase1(string token, Guid[] appIds)
		{
			return new List<PageSummaryDTO>(AwaitClient<SynchronisePhase1CompletedEventArgs>(c => c.SynchronisePhase1Async(token, new ObservableCollection<Guid>(appIds))).Result);
		}

		public PageSyncDTO SynchronisePhase2(string token, PageDTO[] copyToServer, int[] deleteFromServer, int[] copyToLocal)
		{
			return AwaitClient<SynchronisePhase2CompletedEventArgs>(c => c.SynchronisePhase2Async(token, new ObservableCollection<PageDTO>(copyToServer),
				new ObservableCollection<int>(deleteFromServer), new ObservableCollection<int>(copyToLocal))).Result;
		}

		public List<DocumentSummaryDTO> GetDocumentSummaries(string token, int[] documentIds)
		{
			return new List<DocumentSummaryDTO>(AwaitClient<GetDocumentSummariesCompletedEventArgs>(c => c.GetDocumentSummariesAsync(token, new ObservableCollection<int>(documentIds))).Result);
		}

		public TemplateDocumentDTO QueryTemplateDocument(string token, int documentId)
		{
			return AwaitClient<QueryTemplateDocumentCompletedEventArgs>(c => c.QueryTemplateDocumentAsync(token, documentId)).Result;
		}

		/// <summary>
		/// Begin and EndUploadTemplateDocument are separate round trips on separate clients; only
		/// the token and documentId the caller passes tie them together.
		/// </summary>
		public TemplateDocumentUploadDTO BeginUploadTemplateDocument(string token, int documentId, string filenameWithExtension)
		{
			return AwaitClient<BeginUploadTemplateDocumentCompletedEventArgs>(c => c.BeginUploadTemplateDocumentAsync(token, documentId, filenameWithExtension)).Result;
		}

		public string EndUploadTemplateDocument(string token, int documentId, string temporaryUploadBlobUrl)
		{
			return AwaitClient<EndUploadTemplateDocumentCompletedEventArgs>(c => c.EndUploadTemplateDocumentAsync(token, documentId, temporaryUploadBlobUrl)).Result;
		}

		public TemplateDocumentDTO RevertTemplateDocument(string token, int documentId)
		{
			return AwaitClient<RevertTemplateDocumentCompletedEventArgs>(c => c.RevertTemplateDocumentAsync(token, documentId)).Result;
		}

		#region Private methods

		/// <summary>
		/// A new client is built for every call and is never closed here. AF_SERVICE_URL, when set,
		/// overrides the host (plain HTTP); otherwise the beta flag chooses which host receives the request.
		/// </summary>
		ApplicationFrameworkServiceClient CreateClient()
		{
			var serviceUrl = Environment.GetEnvironmentVariable("AF_SERVICE_URL");
			if (!string.IsNullOrEmpty(serviceUrl))
				return new ApplicationFrameworkServiceClient(ApplicationFrameworkServiceClient.EndpointConfiguration.BasicHttpBinding_IApplicationFrameworkService, serviceUrl);
			return new ApplicationFrameworkServiceClient(
				ApplicationFrameworkServiceClient.EndpointConfiguration.BasicHttpsBinding_IApplicationFrameworkService,
				_betaNotRelease ? "https://beta.appservice.example:8081/services/ApplicationFrameworkService.svc" : "https://www.appservice.example:8081/services/ApplicationFrameworkService.svc");
		}

		/// <summary>
		/// TArgs must be exactly the argument type of the operation's completed event, because
		/// WCFAsyncWait matches by type equality.
		/// </summary>
		TArgs AwaitClient<TArgs>(Action<ApplicationFrameworkServiceClient> invoker)
			where TArgs : System.ComponentModel.AsyncCompletedEventArgs
		{
			return WCFAsyncWait.Await<ApplicationFrameworkServiceClient, TArgs>(CreateClient(), invoker);
		}

		/// <summary>
		/// Uses AsyncCompletedEventArgs as the type to match, for operations that return no result.
		/// </summary>
		void AwaitClient(Action<ApplicationFrameworkServiceClient> invoker)
		{
			WCFAsyncWait.Await(CreateClient(), invoker);
		}

		#endregion
	}

	sealed class WCFAsyncWait
	{
		public static TArgs Await<TClient, TArgs>(TClient client, Action<TClient> invoker)
			where TArgs : System.ComponentModel.AsyncCompletedEventArgs
		{
			TArgs result = null;

			// The first event in GetRuntimeEvents order whose handler's first generic argument
			// equals TArgs is used. If none matches, the invoker is never run and null is
			// returned.
			var events = typeof(TClient).GetRuntimeEvents().ToArray();
			foreach (var ev in events)
			{
				if (ev.EventHandlerType.GenericTypeArguments[0] == typeof(TArgs))
				{
					// A new instance per call keeps the wait handle and result fields apart
					// between concurrent calls.
					result = new WCFAsyncWait().Await<TClient, TArgs>(ev, client, invoker);
					break;
				}
			}

			return result;
		}

		public static void Await<TClient>(TClient client, Action<TClient> invoker)
		{
			// Matches only an event whose argument type is exactly AsyncCompletedEventArgs, not a
			// derived type.
			Await<TClient, System.ComponentModel.AsyncCompletedEventArgs>(client, invoker);
		}

		/// <summary>
		/// Both parameters are object so one handler method can be bound to any
		/// EventHandler&lt;T&gt; with a reference-type T.
		/// </summary>
		delegate void EventHandlerDelegate(object obj, object argument);

		EventWaitHandle _eventWait;
		object _eventResult;

		public WCFAsyncWait()
		{
		}

		/// <summary>
		/// Runs on the thread that raises the completed event. The result is stored before Set, so
		/// the waiter reads it after waking.
		/// </summary>
		void GenericEventHandler(object obj, object argument)
		{
			_eventResult = argument;
			_eventWait.Set();
		}

		TArgs Await<TClient, TArgs>(EventInfo evnt, TClient client, Action<TClient> invoker)
			where TArgs : System.ComponentModel.AsyncCompletedEventArgs
		{
			var handler = new EventHandlerDelegate(GenericEventHandler);
			// Rebinds the same method and target to the event's concrete handler type, which
			// AddEventHandler requires.
			var myDelegate = handler.GetMethodInfo().CreateDelegate(evnt.EventHandlerType, handler.Target);
			evnt.AddEventHandler(client, myDelegate);

			// Created before the invoker runs, so a completion raised at once still finds the
			// handle.
			_eventWait = new EventWaitHandle(false, EventResetMode.ManualReset);
			// The call is started with no synchronization context, so the client raises its
			// completion on a pool thread rather than posting it back to the blocked caller.
			var previousContext = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				invoker(client);
			}
			finally
			{
				// Restored in finally so an exception from the invoker does not leave the caller's
				// context cleared.
				SynchronizationContext.SetSynchronizationContext(previousContext);
			}
			// This blocks the calling thread with no timeout until the completed event fires.
			_eventWait.WaitOne();
			_eventWait.Dispose();

			_eventWait = null;
			// Detaching stops this client from raising later completions into this instance.
			evnt.RemoveEventHandler(client, myDelegate);
			myDelegate = null;
			// The cast holds because the event was chosen by its argument type being TArgs.
			return (TArgs)_eventResult;
		}
	}
}
