using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Instogram;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrataRen.Framework.ServiceUtils {

    // Sends player reports and keeps the moderation state of the current player (fetched at start), through the Instogram adapter.
    public class InstogramService : AbstractService, IInstogramService {

        private const string PERSISTENCY__USER_STATE = "instogram_user_state";
        private const string PERSISTENCY__REPORTED_USERS = "instogram_reported_users";

        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        private IInstogramAdapter adapter;
        private UserStateData userState = new UserStateData("CLEAR");

        public InstogramService() : base(null) { }

        public void Awake() {
            var context = Context.Context.GetInstance();
            object reasons = context.GetData("InstogramService", "userreport_reasons");
            InstogramServiceConsts.Config.USER_REPORT_REASONS = reasons as ReportReason[]
                ?? (reasons as IEnumerable<ReportReason>)?.ToArray()
                ?? new ReportReason[0];
            InstogramServiceConsts.Config.SECRET_KEY = context.GetData("ctx/common", "shared_s") as string ?? string.Empty;
            InstogramServiceConsts.Config.USER_REPORT_TIME_LIMIT_SECONDS = context.GetData("InstogramService", "userreporttimelimits_seconds") as int? ?? 0;

            // Only the production and staging environments have an Instogram endpoint; the others use the mock.
            adapter = GGApp.Environment == GGEnvironment.PRODUCTION || GGApp.Environment == GGEnvironment.STAGING
                ? (IInstogramAdapter)new InstogramAdapter()
                : new MockInstogramAdapter();
        }

        public void Start() {
            string persisted = persistencyService.GetString(PERSISTENCY__USER_STATE, null);
            if (!string.IsNullOrEmpty(persisted)) {
                userState = JsonConvert.DeserializeObject<UserStateData>(persisted);
            }
            refreshUserState();
        }

        public void Destroy() {
            adapter = null;
        }

        public ReportReason[] GetReportReasons() {
            return InstogramServiceConsts.Config.USER_REPORT_REASONS;
        }

        public async void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language) {
            var request = fill(new ReportUserRequest {
                ReportedUserID = i_reportedUserID,
                ReportingReasonID = i_reason.id,
                ReportingReason = i_reason.userText,
                Language = i_language
            });
            if (!request.Validate()) {
                des.Warning("SubmitReport: invalid report of user " + i_reportedUserID);
                return;
            }
            try {
                await adapter.SubmitReportAsync(request);
                des.Info("SubmitReport: reported user " + i_reportedUserID);
                Dictionary<string, long> reported = reportedUsers();
                reported[i_reportedUserID] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                persistencyService.SetString(PERSISTENCY__REPORTED_USERS, JsonConvert.SerializeObject(reported), true);
            } catch (Exception e) {
                des.Warning("SubmitReport failed: " + e.Message);
            }
        }

        // A user may be reported again once the report time limit has passed since the player's last report of them.
        public bool CanReport(string i_userID) {
            long reportedAt;
            return !reportedUsers().TryGetValue(i_userID, out reportedAt)
                || DateTimeOffset.UtcNow.ToUnixTimeSeconds() - reportedAt >= InstogramServiceConsts.Config.USER_REPORT_TIME_LIMIT_SECONDS;
        }

        private Dictionary<string, long> reportedUsers() {
            string persisted = persistencyService.GetString(PERSISTENCY__REPORTED_USERS, null);
            return string.IsNullOrEmpty(persisted) ? new Dictionary<string, long>() : JsonConvert.DeserializeObject<Dictionary<string, long>>(persisted);
        }

        public UserStateData GetUserState() {
            return userState;
        }

        public async void SetUserInformed() {
            UserStateData informed = userState;
            setUserState(new UserStateData(informed.incidentTag, informed.expireTimestamp, informed.state, informed.reasonId, true));

            var request = fill(new UserInformedRequest { IncidentTag = informed.incidentTag });
            if (!request.Validate()) {
                return;
            }
            try {
                UserInformedResponse response = await adapter.SetUserInformedAsync(request);
                if (response != null && response.Validate()) {
                    setUserState(new UserStateData(response.IncidentTag, response.ExpireTimeStamp, response.NewState, informed.reasonId, true));
                }
            } catch (Exception e) {
                des.Warning("SetUserInformed failed: " + e.Message);
            }
        }

        private async void refreshUserState() {
            try {
                UserStateResponse response = await adapter.GetUserStateAsync(fill(new UserStateRequest()));
                if (response != null && response.Validate()) {
                    setUserState(new UserStateData(response.IncidentTag, response.ExpireTimeStamp, response.State, response.ReasonId, response.IsInformed));
                }
            } catch (Exception e) {
                des.Warning("GetUserState failed: " + e.Message);
            }
        }

        private void setUserState(UserStateData i_userState) {
            userState = i_userState;
            persistencyService.SetString(PERSISTENCY__USER_STATE, JsonConvert.SerializeObject(userState), true);
        }

        private T fill<T>(T i_request) where T : GGRESTBaseRequest {
            i_request.AppID = GGApp.AppID;
            i_request.AppVersion = GGApp.AppVersion;
            i_request.Platform = GGApp.PlatformStr;
            i_request.UserID = userService.GetUserID();
            return i_request;
        }
    }
}
