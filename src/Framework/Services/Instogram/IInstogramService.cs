namespace BrataRen.Framework.Services.Instogram {

    // Reports of players and the moderation state (warned, banned) of the current player.
    public interface IInstogramService : IService {

        ReportReason[] GetReportReasons();

        void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language);

        UserStateData GetUserState();

        void SetUserInformed();
    }
}
