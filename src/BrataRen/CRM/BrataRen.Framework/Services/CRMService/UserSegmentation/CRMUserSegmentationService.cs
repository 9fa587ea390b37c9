using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using GameSparks.Api.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// Fetches the player's CRM segments from the CRM backend (a GameSparks event) and keeps the last answer.
    /// </summary>
    public class CRMUserSegmentationService : AbstractService, ICRMUserSegmentationService
    {
        private const string PERSISTENCY__USER_SEGMENTS = "crm_user_segments";

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        private List<string> userSegments;

        public CRMUserSegmentationService() : base(null) { }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }

        public void FetchUserSegments(Action i_onSuccess, Action i_onError)
        {
            new LogEventRequest()
                .SetEventKey("crmGetUserSegments")
                .SetEventAttribute("userID", userService.GetUserID())
                .Send(response =>
                {
                    if (response.HasErrors)
                    {
                        des.Info("FetchUserSegments failed: " + response.Errors.JSON);
                        i_onError?.Invoke();
                        return;
                    }

                    try
                    {
                        JObject data = JObject.Parse(response.ScriptData.GetGSData("result").GetGSData("data").JSON);
                        userSegments = data["segments"]?.ToObject<List<string>>() ?? new List<string>();
                    }
                    catch (Exception e)
                    {
                        des.Info("FetchUserSegments answered an unreadable result: " + e.Message);
                        i_onError?.Invoke();
                        return;
                    }

                    persistencyService.SetString(PERSISTENCY__USER_SEGMENTS, JsonConvert.SerializeObject(userSegments), true);
                    i_onSuccess?.Invoke();
                });
        }

        public List<string> GetUserSegments()
        {
            if (userSegments == null)
            {
                userSegments = JsonConvert.DeserializeObject<List<string>>(persistencyService.GetString(PERSISTENCY__USER_SEGMENTS, string.Empty)) ?? new List<string>();
            }

            return userSegments;
        }
    }
}
