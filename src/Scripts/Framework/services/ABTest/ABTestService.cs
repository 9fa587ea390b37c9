/*
 * Runs the A/B test boot flow for one user. Awake loads the client test implementations, a request
 * timeout and the persisted state. Start then does one of three things: it rechecks a stored
 * test's status, registers the user for a new test, or finishes at once when throttled or
 * disabled. Server replies arrive in the handler methods, which move the current instance through
 * ASSIGNED and ACCEPTED, reject it with a reason, or move it into history. The boot flow is closed
 * by one of four finish methods. Each one sets the loading flags and calls the constructor's
 * callbacks along with matching EventDispatcher events.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Holds one user's A/B test state for the session. The four callbacks given to the public
	/// constructor are invoked by the finish methods with no null checks, so they must stay set
	/// until the flow has finished.
	/// </summary>
	public class ABTestService : AbstractService, IABTestService
	{
		#region Delegates and Callbacks
		
		/// <summary>
		/// Receives the current test instance once it is accepted, from finishWithSuccess.
		/// </summary>
		public delegate void RegisterSuccessCallback(ABTestInstanceData i_testInstanceData);
		
		/// <summary>
		/// Receives the code and message passed to finishWithError: either a server ErrorResponse
		/// or a local code such as 904, 905 or 906 with a reason string.
		/// </summary>
		public delegate void RegisterErrorCallback(int i_errorCode, string i_errorMessage);
		
		/// <summary>
		/// Invoked by finishWithExitTest with only the test key, so the payload argument keeps its
		/// null default.
		/// </summary>
		public delegate void ExitTestCallback(string i_testKey, string i_extraPayload=null);
		
		/// <summary>
		/// Invoked by each of the four finish methods, after any outcome-specific callback.
		/// </summary>
		public delegate void ABTestBootFlowCompletedCallback();
		
		#endregion
		
		#region Inspector Fields

		// no inspector fields for this service
		
		#endregion
		
		
		#region Members
		
		[ServiceDependency(typeof(IPersistencyService))]
		private IPersistencyService persistenceService;
		
		[ServiceDependency(typeof(IUserService))]
		private IUserService userService;
		
		[ServiceDependency(typeof(IAnalyticsService))]
		private IAnalyticsService analyticsService;
		
		/// <summary>
		/// In-memory copy of the persisted current instance, plus the history list once
		/// moveCurrentTestToHistory has read it.
		/// </summary>
		private ABTestUserData				   abTestUserData;
		/// <summary>
		/// Persisted service settings. LastRegisterCalledTimestamp is -1 when register has not been
		/// called, and the list holds keys the client rejected locally whose REJECTED notice the
		/// server has not yet confirmed.
		/// </summary>
		private ABTestConfigData			   abTestServiceConfigData;
		private RegisterSuccessCallback 	   onRegisterSuccessExternalHandler;
		private RegisterErrorCallback 		   onRegisterErrorExternalHandler;
		private ExitTestCallback			   onExitTestExternalHandler;
		private ABTestBootFlowCompletedCallback onABTestBootFlowCompletedExternalHandler;
		
		/// <summary>
		/// Maps each TestSlug to its client implementation. It is filled in Awake and used to gate
		/// STRICT registration and to run the registered and exit handlers.
		/// </summary>
		private Dictionary<string, ITestImpl> testImplMap 					= new Dictionary<string, ITestImpl>();
		/// <summary>
		/// Built in Awake with the timeout from context. Every server call goes through it and
		/// reports back through a success delegate and an error delegate.
		/// </summary>
		private IABTestAPIAdapter  			  adapter              			= null;
		/// <summary>
		/// Checked by setABTestDataToAnalyticsPayload, and reset to false when the analytics
		/// entries are removed or the service is destroyed.
		/// </summary>
		private bool 				 		  analyticsPayloadSetFlag       = false;
		/// <summary>
		/// isABTestLoading is true from Start until a finish method runs. isABTestLoaded turns true
		/// in every finish method, and the NotifyStatus handlers test it to avoid finishing a flow
		/// twice.
		/// </summary>
		private bool 						  isABTestLoading      			= false;
		private bool 						  isABTestLoaded       			= false;
		
		#endregion
		
		
		#region Constructor
		
		/// <summary>
		/// Parameterless form passes null to the base class instead of an ABTestServiceContextDef.
		/// </summary>
		private ABTestService() : base(null)
		{
		}
		
		/// <summary>
		/// Stores the four handlers first and then checks them. A null in any one throws the
		/// exception built from code 10004 with this type's full name.
		/// </summary>
		public ABTestService(RegisterSuccessCallback i_onRegisterSuccessCallback, RegisterErrorCallback i_onRegisterErrorCallback, ExitTestCallback i_onExitTestCallback, ABTestBootFlowCompletedCallback i_onABTestBootFlowCompletedCallback) : base(new ABTestServiceContextDef())
		{
			onRegisterSuccessExternalHandler	 	 = i_onRegisterSuccessCallback;
			onRegisterErrorExternalHandler	 	 	 = i_onRegisterErrorCallback;
			onExitTestExternalHandler			 	 = i_onExitTestCallback;
			onABTestBootFlowCompletedExternalHandler = i_onABTestBootFlowCompletedCallback;
			
			if (onRegisterSuccessExternalHandler == null ||
				onRegisterErrorExternalHandler == null ||
				onExitTestExternalHandler == null ||
				onABTestBootFlowCompletedExternalHandler == null)
			{
				throw GGExceptionHelper.CreateException(10004, typeof(GGApp), new string[] {typeof(ABTestService).FullName});
			}
		}
		
		#endregion
		
		#region MonoBehaviour Methods

		// no MonoBehaviour methods in this service
		
		#endregion
		
		#region Framework Methods

		public void Awake()
		{
			// Filled before anything else so that register replies can look up a TestSlug.
			readTestImplementationsFromContext();
			
			isABTestLoading =  false;
    		isABTestLoaded =   false;
    		
			//read abservicetimeoutvalue from context and build the adapter with that timeout value
			var defaultTimeoutValueSeconds = 15;
			// Only a boxed float is taken. A stored 30f gives a 30 second timeout, while a stored
			// int 30 or a double fails the is-float test and the default of 15 is used.
			var abservicetimeoutvalueFromContext = Context.Context.GetInstance().GetData("ctx/abservice", "abservicetimeoutvalue");
			var actualTimeoutValueSeconds = (abservicetimeoutvalueFromContext != null && (abservicetimeoutvalueFromContext is float)) ? (float)abservicetimeoutvalueFromContext : defaultTimeoutValueSeconds;
			adapter = new BrataRenABTestAPIAdapter(actualTimeoutValueSeconds);
			
			
			// Config is read before the instance data. Start relies on both, and needs
			// abTestServiceConfigData to be non-null for the throttle check.
			readLocalABTestServiceConfigData();
			readLocalABTestInstanceData();
		}
		
		
		public void Start()
		{
			// With the service enabled there are three outcomes: a stored test is rechecked with
			// GetTestStatus, an unthrottled user calls register, and a throttled user finishes at
			// once.
			if (ABTestServiceConsts.Config.FORCE_DISABLE == false)
			{
				isABTestLoading =  true;
    			isABTestLoaded =   false;
    			
    			
    			// A stored instance skips register entirely. An ACCEPTED one goes back into the
    			// analytics context before the status call is made.
    			if (abTestUserData != null && abTestUserData.currentInstance != null)
    			{
    				des.Info("User is already in an AB test, skipping AB Test service \"register\" API call. [TestKey:" +  abTestUserData.currentInstance.TestKey + " | VariantKey:" + abTestUserData.currentInstance.VariantKey + "]");

    				if (abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
					{
						setABTestDataToAnalyticsPayload();
					}
    				
    				// still call get test status for the current test to eventually release users
    				callGetTestStatus(abTestUserData.currentInstance.TestKey);
				}
    			else if ((abTestServiceConfigData.LastRegisterCalledTimestamp == -1) ||
    					(TimeUtils.GetEpochTimestamp() - abTestServiceConfigData.LastRegisterCalledTimestamp >= ABTestServiceConsts.Config.CALL_REGISTER_TIME_RATE_LIMIT_SECONDS))
    			{
    				// Register runs when it has never been called (timestamp -1) or when at least
    				// CALL_REGISTER_TIME_RATE_LIMIT_SECONDS have passed since the stored
    				// timestamp.
    				des.Info("User is not in an AB test, calling AB Test service \"register\" API call! [SDK Test Implementaiton policy: " + EnumTestImplPolicy.WEAK + "]");
    				
					callRegister();
				}
				else
				{
					// Remaining wait, used only for the log. With the last call 1000 seconds ago
					// this is 43200 - 1000 = 42200; the value schedules nothing.
					long callAfterSeconds = 43200;
					if (abTestServiceConfigData.LastRegisterCalledTimestamp != -1)
					{
						callAfterSeconds = 43200 - (TimeUtils.GetEpochTimestamp() - abTestServiceConfigData.LastRegisterCalledTimestamp);
					}
					
					des.Info("AB test register call is throttled (for another " + callAfterSeconds + " seconds)...");
					
					finishSilently();
				}
			}
			else
			{
				// With the service disabled both flags are set and no server call is made.
				// finishSilently then clears isABTestLoading, so callers see loaded and not
				// loading.
				isABTestLoading =  true;
    			isABTestLoaded =   true;
				
				des.Info("AB test service forced to disable by the application...");
				
				finishSilently();
			}
		}
		
		/// <summary>
		/// Drops the dependencies, handlers and adapter and resets the flags. abTestUserData,
		/// abTestServiceConfigData and testImplMap keep their contents.
		/// </summary>
		public void Destroy()
		{
			persistenceService   = null;
			userService          = null;
			analyticsService	 = null;
			
			onRegisterSuccessExternalHandler		 = null;
			onRegisterErrorExternalHandler		 = null;
			onExitTestExternalHandler			 = null;
			onABTestBootFlowCompletedExternalHandler = null;
			
			adapter		 		 	  = null;
			analyticsPayloadSetFlag   = false;
    		isABTestLoading      	  = false;
    		isABTestLoaded       	  = false;
		}
		
		#endregion
		
		#region Interface Functions
		
		/// <summary>
		/// Returns the stored instance whatever its status, so an ASSIGNED test not yet accepted is
		/// returned too. IsInABTest additionally requires a non-empty TestKey.
		/// </summary>
		public ABTestInstanceData GetRegisteredTest()
		{
			return (abTestUserData == null) ? null : abTestUserData.currentInstance;
		}
		
		public bool IsInABTest()
		{
			bool hasActiveABTest = (abTestUserData != null && 
									abTestUserData.currentInstance != null &&
									string.IsNullOrEmpty(abTestUserData.currentInstance.TestKey) == false);
			
			return hasActiveABTest;
		}
		
		public bool IsABTestLoaded()
		{
			return isABTestLoaded;
		}
		
		public bool IsABTestLoading()
		{
			return isABTestLoading;
		}
		
		/// <summary>
		/// Returns true in every case, including when there is no current test or its key is
		/// already pending. The side effects run only on the first forced exit of a given key.
		/// </summary>
		public bool ForceToExitCurrentTest()
		{
			des.Info("Trying to force client to exit current test...");
			
			
			ABTestInstanceData currentTest = GetRegisteredTest();
			
			
			
			if (currentTest != null)
			{
				des.Info("User found on test \"" + currentTest.TestKey + "\"");
						
				NotifyStatusRequest request = new NotifyStatusRequest(GGApp.AppID, 
										   	GGApp.AppVersion, 
											GGApp.PlatformStr,
											userService.GetUserID(),
											currentTest.TestKey,
											"REJECTED",
											"CLIENT_FORCED_TO_REJECT");
					
					
				// The key is added and persisted before the server call. If the notify never
				// succeeds, the next register reply for this key is answered with
				// CLIENT_FORCED_TO_REJECT.
				if (abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList == null)
				{
					abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList = new List<string>();
				}
					
				if (abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Contains(currentTest.TestKey) == false)
				{
					abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Add(currentTest.TestKey);
					
					persistLocalABTestServiceConfigData();
					
					// The success lambda looks the key up again rather than keeping an index,
					// since the list can change before the reply arrives. The error lambda only
					// logs, leaving the key pending.
					adapter.NotifyStatus(request, 
														(NotifyStatusResponse i_response, string i_rawResponse) =>
														{ 
															des.Info("Server call for force exit current test test  \"" + currentTest.TestKey + "\" completed with success...");
															
															bool foundInForcedExitButNotNotifiedTestKeyList = false;
															int  foundIndex									= -1;
															
															checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(currentTest.TestKey, out foundInForcedExitButNotNotifiedTestKeyList, out foundIndex);
															if (foundInForcedExitButNotNotifiedTestKeyList)
															{
																abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.RemoveAt(foundIndex);
																persistLocalABTestServiceConfigData();
															}
														}, 
														(ErrorResponse i_response, string i_rawResponse) =>
														{ 
															des.Info("Server call for force exit current test test  \"" + currentTest.TestKey + "\" completed with error... [" + i_rawResponse + "]");
														});
						
					
					// These run without waiting for the server. moveCurrentTestToHistory nulls
					// currentInstance, which is why the lambdas use the captured currentTest
					// local.
					sendForcedToExitCurrentTestAnalyticsEvent(userService.GetUserID(), currentTest.TestKey);
					clearABTestDataFromAnalyticsPayload();
					moveCurrentTestToHistory("REJECTED");
				}
			}
			
			
			return true;
		}
		
		#endregion
		
		#region Internal Methods
		
		/// <summary>
		/// Marks the user NEW_USER on a first install and EXISTING_USER otherwise. The timestamp is
		/// stored right after the call is issued, whatever its outcome, so a failed register still
		/// starts the throttle window.
		/// </summary>
		private void callRegister()
		{
			RegisterRequest request = new RegisterRequest(GGApp.AppID, 
														  GGApp.AppVersion, 
														  GGApp.PlatformStr,
														  userService.GetUserID(),
														  (!userService.IsFirstInstall() ? "EXISTING_USER" : "NEW_USER"));
			adapter.Register(request, 
											   registerServiceSuccessHandler, 
											   registerServiceErrorHandler);
			
			// update and persist register call timestamp
			abTestServiceConfigData.LastRegisterCalledTimestamp = TimeUtils.GetEpochTimestamp();
			persistLocalABTestServiceConfigData();
		}
		
		/// <summary>
		/// Called from Start only when an instance is stored. Its reply decides whether the user
		/// stays, is re-accepted or is released.
		/// </summary>
		private void callGetTestStatus(string i_testKey)
		{
			GetTestStatusRequest request = new GetTestStatusRequest(GGApp.AppID, 
														  GGApp.AppVersion, 
														  GGApp.PlatformStr,
														  userService.GetUserID(),
														  i_testKey);
			adapter.GetTestStatus(request, 
											   getTestStatusServiceSuccessHandler, 
											   getTestStatusServiceErrorHandler);
		}
		
		/// <summary>
		/// Shared by the register paths. Its reply goes to notifyServiceSuccessHandler, which
		/// completes an acceptance or, if the flow has not finished, finishes silently.
		/// </summary>
		private void callNotifyStatus(string i_testKey, string i_testInstanceStatus, string i_rejectReason = null)
		{
			NotifyStatusRequest request = new NotifyStatusRequest(GGApp.AppID, 
										   	GGApp.AppVersion, 
											GGApp.PlatformStr,
											userService.GetUserID(),
											i_testKey,
											i_testInstanceStatus,
											i_rejectReason);
			adapter.NotifyStatus(request, 
											   notifyServiceSuccessHandler, 
											   notifyServiceErrorHandler);
		}
		
		
		/// <summary>
		/// Handles a register reply in two branches. With no stored instance the reply may start a
		/// new test; with a stored one the reply's test is always answered with a REJECTED notice.
		/// </summary>
		private void registerServiceSuccessHandler(RegisterResponse i_response, string i_rawMessage)
		{
			des.Info("Register API call returned SUCCESS. [" + i_rawMessage + "]");
			
			if (abTestUserData.currentInstance == null)
			{
				// A usable reply needs status ok, TestData and a non-empty TestKey. Anything else
				// ends with 904 INVALID_JSON, and a REJECTED notice is sent only when a key can be
				// read.
				if (i_response != null && 
					i_response.ResponseStatus == "ok" && 
					i_response.TestData != null && 
					string.IsNullOrEmpty(i_response.TestData.TestKey) == false)
				{
					bool foundInForcedExitButNotNotifiedTestKeyList = false;
					int  foundIndex									= -1;
					
					// A key the client previously force-exited is rejected again before any policy
					// check, so the user does not re-enter a test it left.
					checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestData.TestKey, out foundInForcedExitButNotNotifiedTestKeyList, out foundIndex);
					
					// Because && binds tighter than ||, the else-if below reads as (STRICT and a
					// non-empty TestSlug found in testImplMap) or WEAK. For example, STRICT with a
					// slug missing from the map falls to NO_CLIENT_TEST_INSTANCE_IMPL.
					if (foundInForcedExitButNotNotifiedTestKeyList)
					{
						des.Info("Client forced to exit registered test before, so sending REJECTED status");
						
						callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "CLIENT_FORCED_TO_REJECT");
						finishWithError(906,
										"CLIENT_FORCED_TO_REJECT");
					}
					else if (ABTestServiceConsts.Config.TEST_IMPLEMENTATION_POLICY == EnumTestImplPolicy.STRICT && 
							 string.IsNullOrEmpty(i_response.TestData.TestSlug)                           == false && 
							 testImplMap.ContainsKey(i_response.TestData.TestSlug)                        == true  || 
							 ABTestServiceConsts.Config.TEST_IMPLEMENTATION_POLICY                         == EnumTestImplPolicy.WEAK)
					{
						// A missing VariantData rejects the test with INVALID_VARIANT and 905.
						if (i_response.TestData.VariantData != null)
						{
							// A clone is stored and stamped with the register time, app version
							// and build number before it is persisted.
							abTestUserData.currentInstance 				  	  = i_response.TestData.Clone();
							abTestUserData.currentInstance.RegisterTimestamp  = TimeUtils.GetEpochTimestamp().ToString();
							abTestUserData.currentInstance.RegisterAppVersion = GGApp.AppVersion;
							abTestUserData.currentInstance.RegisterBuildNumber= GGApp.AppBuildNumber.ToString();
							
							// If the server already reports ACCEPTED, the flow completes here.
							// Otherwise the instance is saved as ASSIGNED and the flow waits for
							// the ACCEPTED notify reply, which notifyServiceSuccessHandler can
							// complete.
							if (i_response.TestData.TestInstanceStatus == "ACCEPTED")
							{
								abTestUserData.currentInstance.TestInstanceStatus = i_response.TestData.TestInstanceStatus;
								
								persistLocalCurrentABTestInstanceData();
								
								runCurrentTestClientImplementationRegisterSuccess(abTestUserData.currentInstance);
								
								setABTestDataToAnalyticsPayload();
								
								finishWithSuccess();
							}
							else
							{
								abTestUserData.currentInstance.TestInstanceStatus = "ASSIGNED";
								
								persistLocalCurrentABTestInstanceData();
								
								// now notify status to server
								callNotifyStatus(abTestUserData.currentInstance.TestKey, "ACCEPTED", null);
							}
						}
						else
						{
							callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "INVALID_VARIANT");
							finishWithError(905, "INVALID_VARIANT");
						}
					}
					else
					{
						// Reached under STRICT when the slug is empty or has no implementation.
						callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "NO_CLIENT_TEST_INSTANCE_IMPL");
						finishWithError(906, "NO_CLIENT_TEST_INSTANCE_IMPL");
					}
				}
				else
				{
					if (i_response != null && i_response.TestData != null && string.IsNullOrEmpty(i_response.TestData.TestKey) == false)
					{
						callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "INVALID_JSON");
					}
					
					finishWithError(904, "INVALID_JSON");
				}
			}
			else
			{
				//client already has test instance; so this can be a second call to register because user was in an invalid app/platform/user check
				{
					// for now, lets resend rejected with reason ALREADY_IN_TEST and not clear anything
					
					
					
					bool foundInForcedExitButNotNotifiedTestKeyList = false;
					int  foundIndex									= -1;
					
					// The key from the reply is checked here, not the stored one, and nothing
					// stored is cleared.
					checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestData.TestKey, out foundInForcedExitButNotNotifiedTestKeyList, out foundIndex);
					if (foundInForcedExitButNotNotifiedTestKeyList)
					{
						des.Info("Client forced to exit registered test before, so sending REJECTED status");
						
						callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "CLIENT_FORCED_TO_REJECT");
						finishWithError(906,
										"CLIENT_FORCED_TO_REJECT");
					}
					else
					{
						// An ACCEPTED stored test finishes here. For any other status the flow is
						// ended by the notify handlers, which call finishSilently while
						// isABTestLoaded is still false.
						callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "ALREADY_IN_TEST");
			
						// if the current test is already accepted, keep it in the analytics payload
						if (abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
						{
							setABTestDataToAnalyticsPayload();
				
							finishSilently();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Passes the server's code and message straight to finishWithError. The timestamp set in
		/// callRegister still throttles the next attempt.
		/// </summary>
		private void registerServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
		{
			des.Info("Register API call returned ERROR. [" + i_rawMessage + "]");
			
			finishWithError(i_response.ErrorCode, i_response.ErrorMessage);
		}
		
		/// <summary>
		/// Completes an acceptance only when the reply is ok, ACCEPTED and for the stored test's
		/// key. A REJECTED reply instead removes that key from the pending forced-exit list.
		/// </summary>
		private void notifyServiceSuccessHandler(NotifyStatusResponse i_response, string i_rawMessage)
		{
			des.Info("NotifyStatus API call returned SUCCESS. [" + i_rawMessage + "]");
			
			
			if (i_response != null && 
				abTestUserData.currentInstance != null &&
				i_response.ResponseStatus == "ok" && 
				i_response.TestKey == abTestUserData.currentInstance.TestKey && 
				i_response.TestInstanceStatus == "ACCEPTED")
			{
				abTestUserData.currentInstance.TestInstanceStatus = i_response.TestInstanceStatus;
			
				persistLocalCurrentABTestInstanceData();
				
				runCurrentTestClientImplementationRegisterSuccess(abTestUserData.currentInstance);
				
				setABTestDataToAnalyticsPayload();
				
				finishWithSuccess();
				
			}
			else
			{
				if (i_response != null && i_response.TestInstanceStatus ==	 "REJECTED")
				{
					bool foundInForcedExitButNotNotifiedTestKeyList = false;
					int  foundIndex									= -1;
					
					checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestKey, out foundInForcedExitButNotNotifiedTestKeyList, out foundIndex);
					if (foundInForcedExitButNotNotifiedTestKeyList)
					{
						des.Info("Force to exit successfully notified successfully, removing from ForcedExitButNotNotifiedTestKeyList.(" + foundIndex + ")");
						abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.RemoveAt(foundIndex);
						persistLocalABTestServiceConfigData();
					}
				}
				
				// When a register path already called finishWithError or finishSilently,
				// isABTestLoaded is true and no second finish runs.
				if (isABTestLoaded == false)
				{
					finishSilently();
				}
			}
		}
		
		private void notifyServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
		{
			des.Info("NotifyStatus API call returned ERROR. [" + i_rawMessage + "]");
			
			// The error is only logged. An unfinished flow ends silently, and the stored instance
			// stays as it is.
			if (isABTestLoaded == false)
			{
				finishSilently();
			}
			
		}
		
		/// <summary>
		/// PUBLISHED keeps the user and re-sends ACCEPTED if the instance is still ASSIGNED.
		/// ABORTED and USERS_RELEASED release the user. Any other or empty status keeps the test
		/// and restores its analytics entries.
		/// </summary>
		private void getTestStatusServiceSuccessHandler(GetTestStatusResponse i_response, string i_rawMessage)
		{
			des.Info("GetTestStatus API call returned SUCCESS. [" + i_rawMessage + "]");
			
			if (i_response != null && string.IsNullOrEmpty(i_response.TestStatus) == false)
			{
				switch (i_response.TestStatus)
				{
				case "PUBLISHED":
					
					// Re-sending ACCEPTED lets notifyServiceSuccessHandler move an ASSIGNED
					// instance to ACCEPTED and finish with success.
					if (abTestUserData.currentInstance.TestInstanceStatus == "ASSIGNED")
					{
						
						adapter.NotifyStatus(new NotifyStatusRequest(GGApp.AppID, 
										   	GGApp.AppVersion, 
											GGApp.PlatformStr,
											userService.GetUserID(),
											abTestUserData.currentInstance.TestKey,
											"ACCEPTED",
											null),
														   notifyServiceSuccessHandler, 
														   notifyServiceErrorHandler);
					}
					else
					{
						// A PUBLISHED test that is already ACCEPTED finishes here; Start already
						// added its analytics entries.
						finishSilently();
					}
					break;
				case "ABORTED":
				case "USERS_RELEASED":
					des.Info("Test this user currently in changed status to " + i_response.TestStatus + ". So releasing user \"" + userService.GetUserID() + "\" from test \"" + abTestUserData.currentInstance.TestKey + "\"");
					
					// Analytics entries are removed first. A clone is taken because
					// moveCurrentTestToHistory sets currentInstance to null, while
					// finishWithExitTest still needs the key and slug.
					clearABTestDataFromAnalyticsPayload();
					
					ABTestInstanceData currentInstanceTemporalClone = abTestUserData != null ? abTestUserData.currentInstance.Clone() : null;
					
					moveCurrentTestToHistory(i_response.TestStatus);
					
					finishWithExitTest(currentInstanceTemporalClone);
					break;
				default:
					//currentinstance in abtestusedata didnt changed
					setABTestDataToAnalyticsPayload();
					finishSilently();
					break;
				}
			}
			else
			{
				//currentinstance in abtestusedata didnt changed
				setABTestDataToAnalyticsPayload();
				finishSilently();
			}
		}
		
		private void getTestStatusServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
		{
			des.Info("GetTestStatus API call returned ERROR. [" + i_rawMessage + "]");
			
			// On error the test is kept. An ACCEPTED one is put back into the analytics context
			// before the silent finish.
			if (abTestUserData != null && abTestUserData.currentInstance != null && abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
			{
				setABTestDataToAnalyticsPayload();
			}
			
			finishSilently();
			
		}
		
		/// <summary>
		/// A default with timestamp -1 and no pending list is created only when the field is empty.
		/// It is replaced by the stored JSON when present, so stored values win.
		/// </summary>
		private void readLocalABTestServiceConfigData()
		{
			var jsonABTestServiceConfigData = persistenceService.GetString("sttg/abservice/config", null);
			
			if (abTestServiceConfigData == null)
			{
				abTestServiceConfigData		 							= new ABTestConfigData();
				abTestServiceConfigData.LastRegisterCalledTimestamp 	= -1;
				abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList = null;
			}
			
			if (string.IsNullOrEmpty(jsonABTestServiceConfigData) == false)
			{
				abTestServiceConfigData = JsonConvert.DeserializeObject<ABTestConfigData>(jsonABTestServiceConfigData);
				
				des.Info(string.Format("Local persisted ab test service configuration data read [{0}]", jsonABTestServiceConfigData));
			}
		}
		
		/// <summary>
		/// Stored JSON fills currentInstance. With nothing stored, the whole object is replaced,
		/// which drops any historyData read earlier.
		/// </summary>
		private void readLocalABTestInstanceData()
		{
			var jsonABTestUserInstanceData = persistenceService.GetString("sttg/abservice/abconfig", null);
			
			if (abTestUserData == null)
			{
				abTestUserData		 = new ABTestUserData();
			}
			
			if (string.IsNullOrEmpty(jsonABTestUserInstanceData) == false)
			{
				// If the stored text is the JSON null written after a test moved to history,
				// JsonConvert returns null and there is no current instance.
				abTestUserData.currentInstance = JsonConvert.DeserializeObject<ABTestInstanceData>(jsonABTestUserInstanceData);
				
				des.Info(string.Format("Local persisted test instance data read [{0}]", jsonABTestUserInstanceData));
			}
			else
			{
				abTestUserData = new ABTestUserData();
			}
				
		}
		
		/// <summary>
		/// Called only by moveCurrentTestToHistory, just before appending, so the list is rebuilt
		/// from storage each time. With nothing stored, historyData is left as it was.
		/// </summary>
		private void readLocalABTestInstanceHistoryData()
		{
			var jsonABTestUserInstanceHistoryData = persistenceService.GetString("sttg/abservice/abtest_history", null);
			
			if (abTestUserData == null)
			{
				abTestUserData		 = new ABTestUserData();
			}
			
			if (string.IsNullOrEmpty(jsonABTestUserInstanceHistoryData) == false)
			{
				abTestUserData.historyData = JsonConvert.DeserializeObject<List<ABTestInstanceHistoryData>>(jsonABTestUserInstanceHistoryData);
				
				des.Info(string.Format("Local persisted test instance history data read [{0}]", jsonABTestUserInstanceHistoryData));
			}
				
		}
		
		/// <summary>
		/// Skipped while the config is null. Otherwise it writes the whole object, including the
		/// pending forced-exit list.
		/// </summary>
		private void persistLocalABTestServiceConfigData() 
		{
			if (abTestServiceConfigData != null)
			{
				var jsonABTestServiceConfigData = JsonConvert.SerializeObject(abTestServiceConfigData);
				persistenceService.SetString("sttg/abservice/config", jsonABTestServiceConfigData, true);
				
				des.Info(string.Format("Local persisted ab test service configuration data updated [{0}]", jsonABTestServiceConfigData));
			}
		}
		
		/// <summary>
		/// Writes currentInstance even when it is null; JsonConvert writes that as the text null,
		/// which readLocalABTestInstanceData reads back as no instance.
		/// </summary>
		private void persistLocalCurrentABTestInstanceData() 
		{
			if (abTestUserData != null)
			{
				var jsonABTestInstanceData = JsonConvert.SerializeObject(abTestUserData.currentInstance);
				persistenceService.SetString("sttg/abservice/abconfig", jsonABTestInstanceData, true);
				
				des.Info(string.Format("Local persisted test instance data updated [{0}]", jsonABTestInstanceData));
			}
		}
		
		/// <summary>
		/// Called only from moveCurrentTestToHistory, after historyData exists and the new entry
		/// has been appended.
		/// </summary>
		private void persistLocalCurrentABTestInstanceHistoryData() 
		{
			var jsonABTestInstanceHistoryData = JsonConvert.SerializeObject(abTestUserData.historyData);
			persistenceService.SetString("sttg/abservice/abtest_history", jsonABTestInstanceHistoryData, true);
			
			des.Info(string.Format("Local persisted test instance history data updated [{0}]", jsonABTestInstanceHistoryData));
		}
		
		/// <summary>
		/// Runs the implementation registered for the instance's TestSlug. Under WEAK, a test
		/// accepted with no matching slug simply runs no client code.
		/// </summary>
		private void runCurrentTestClientImplementationRegisterSuccess(ABTestInstanceData i_testInstanceData)
		{
			if (string.IsNullOrEmpty(i_testInstanceData.TestSlug) == false && testImplMap.ContainsKey(i_testInstanceData.TestSlug) == true)
			{
				testImplMap[i_testInstanceData.TestSlug].RegisterSuccessHandler(i_testInstanceData);
			}
		}
		
		/// <summary>
		/// Gives the matching implementation only the TestKey, the same value the exit callback
		/// receives.
		/// </summary>
		private void runCurrentTestClientImplementationExitTest(ABTestInstanceData i_testInstanceData)
		{
			if (string.IsNullOrEmpty(i_testInstanceData.TestSlug) == false && testImplMap.ContainsKey(i_testInstanceData.TestSlug) == true)
			{
				testImplMap[i_testInstanceData.TestSlug].ExitTestHandler(i_testInstanceData.TestKey);
			}
		}
		
		/// <summary>
		/// The analytics entries are delegates, so test_key and variant_key are read from
		/// currentInstance whenever analytics asks for them, not copied now. Nothing is added when
		/// there is no current instance.
		/// </summary>
		private void setABTestDataToAnalyticsPayload()
		{
			if (abTestUserData != null && abTestUserData.currentInstance != null)
			{
				if (analyticsPayloadSetFlag == false)
				{
					((AnalyticsService)analyticsService).AddConfigFromContext ("test_key",
					         () =>
					         {
								return abTestUserData.currentInstance.TestKey;
					         }); 
					
					((AnalyticsService)analyticsService).AddConfigFromContext ("variant_key",
					         () =>
					         {
								return abTestUserData.currentInstance.VariantKey;
					         });
				}
				else
				{
					analyticsPayloadSetFlag = true;
				}
			}
		}
		
		/// <summary>
		/// Removes both keys and resets the flag, so a later setABTestDataToAnalyticsPayload call
		/// adds them again.
		/// </summary>
		private void clearABTestDataFromAnalyticsPayload()
		{
			((AnalyticsService)analyticsService).RemoveConfigFromContext("test_key");
			((AnalyticsService)analyticsService).RemoveConfigFromContext("variant_key");
			
			analyticsPayloadSetFlag   = false;
		}
		
		/// <summary>
		/// Sends abtest_forced_exit with the user ID under servogram_id, plus the test key.
		/// </summary>
		private void sendForcedToExitCurrentTestAnalyticsEvent(string i_servogramID, string i_testKey)
		{
			Dictionary<string, string> analyticsCustomData;
			analyticsCustomData = new Dictionary<string, string>()
			{
				{"servogram_id", i_servogramID},
				{"test_key", i_testKey}
			};
			
			analyticsService.TrackEvent("abtest_forced_exit", analyticsCustomData);
		}
		
		/// <summary>
		/// Reads stored history, then appends a clone of the current instance with the exit time,
		/// app version and build number. It clears the current instance and persists both keys;
		/// with no current instance it only logs an error.
		/// </summary>
		private void moveCurrentTestToHistory(string i_newTestStatus)
		{
			if (abTestUserData != null && abTestUserData.currentInstance != null)
			{
				readLocalABTestInstanceHistoryData();
				
				if (abTestUserData.historyData == null)
				{
					abTestUserData.historyData = new List<ABTestInstanceHistoryData>();
				}
				
				var abTestInstanceHistoryData = new ABTestInstanceHistoryData(abTestUserData.currentInstance.Clone(), 
																			  TimeUtils.GetEpochTimestamp().ToString(), 
																			  GGApp.AppVersion, 
																			  GGApp.AppBuildNumber.ToString());
				
				// Cleared before persisting, so the stored current instance becomes null alongside
				// the new history entry.
				abTestUserData.currentInstance = null;
				
				abTestUserData.historyData.Add(abTestInstanceHistoryData);
				
				persistLocalCurrentABTestInstanceData();
				persistLocalCurrentABTestInstanceHistoryData();
			}
			else
			{
				des.Error("Called with a null input");
			}
		}
		
		/// <summary>
		/// All four finish methods share one order. The flags are set first, so handlers see loaded
		/// and not loading; then come the outcome callback and its event, then the boot-completed
		/// callback and event.
		/// </summary>
		private void finishWithSuccess()
		{
			des.Info("Finishing AB Test flow with success");
			
			isABTestLoading =  false;
    		isABTestLoaded  =  true;
    		
    		onRegisterSuccessExternalHandler(abTestUserData.currentInstance);
			EventDispatcher.DispatchEvent("ab-register-test-success",
				new Dictionary<string, object>() {
					{"testInstanceData", abTestUserData.currentInstance} 
				});
				
				
			onABTestBootFlowCompletedExternalHandler();
			EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null); 
		}
		
		/// <summary>
		/// Same order as finishWithSuccess, with the code and message carried in both the callback
		/// and the ab-register-test-error event.
		/// </summary>
		private void finishWithError(int i_errorCode, string i_errorMessage)
		{
			des.Info("Finishing AB Test flow with error");
			
			isABTestLoading =  false;
    		isABTestLoaded  =  true;
			
    		onRegisterErrorExternalHandler(i_errorCode, i_errorMessage);
			EventDispatcher.DispatchEvent("ab-register-test-error",
				new Dictionary<string, object>() {
					{"errorCode", i_errorCode},
					{"errorMessage", i_errorMessage}
				});
				
			onABTestBootFlowCompletedExternalHandler();
			EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null); 
		}
		
		/// <summary>
		/// Takes the clone made before the move to history, because currentInstance is already null
		/// here. The client implementation's exit handler runs before the external callback.
		/// </summary>
		private void finishWithExitTest(ABTestInstanceData i_testInstance)
		{
			des.Info("Finishing AB Test flow with exit test");
				
			isABTestLoading =  false;
    		isABTestLoaded  =  true;
    		
    		runCurrentTestClientImplementationExitTest(i_testInstance);
    		onExitTestExternalHandler(i_testInstance.TestKey);
			EventDispatcher.DispatchEvent("ab-exit-test",
				new Dictionary<string, object>() {
					{"testInstance", i_testInstance}
				});
				
			onABTestBootFlowCompletedExternalHandler();
			EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null); 
		}
		
		/// <summary>
		/// Ends a flow with no outcome to report: throttled, disabled, or a status check that keeps
		/// the test or could not reach the server.
		/// </summary>
		private void finishSilently()
		{
			des.Info("Finishing AB Test flow with silently");
			
			isABTestLoading =  false;
    		isABTestLoaded  =  true;
    		
			onABTestBootFlowCompletedExternalHandler();
			EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null); 
		}
		
		/// <summary>
		/// Reads a List&lt;ITestImpl&gt; from the ctx/abservice context. A later entry with the
		/// same TestSlug replaces an earlier one, and an absent value leaves the map empty.
		/// </summary>
		private void readTestImplementationsFromContext()
		{
			Context.Context gctx = Context.Context.GetInstance();
			
			if (gctx.GetData("ctx/abservice", 
							 "testimplementations") != null)
			{
				var testImpls = (List<ITestImpl>) gctx.GetData("ctx/abservice", "testimplementations");
				for (int i = 0; i < testImpls.Count; ++i)
				{
					testImplMap[testImpls[i].TestSlug] = testImpls[i]; 
				}
					
				des.Info("Read KEY__TEST_IMPLEMENTATIONS from context with " + testImpls.Count + " implementations.");
					
			}
		}
		
		/// <summary>
		/// Scans the pending list in order and reports the index of the first match. For ["a", "b"]
		/// and key "b" the result is true and 1; callers read the index only when i_found is true.
		/// </summary>
		private void checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(string i_testKey, out bool i_found, out int i_foundIndex)
		{			
			i_found 		= false;
			i_foundIndex	= 0;
			
			if (abTestServiceConfigData != null && 
				abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList != null && 
				abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Count > 0)
			{
				foreach (string forcedExitButNotNotifiedTestKey in abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList)
				{
					if (forcedExitButNotNotifiedTestKey == i_testKey)
					{
						i_found = true;
						break;
					}
					i_foundIndex++;
				}
			}
			
			return;
		}
		
		#endregion
	}
}
