namespace BrataRen.Framework.Services.Instogram {

    // Reports of players and the moderation state (warned, banned) of the current player.
    public interface IInstogramService : IService {

        ReportReason[] GetReportReasons();

        void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language);

        // False while the player's last report of this user is within the report time limit.
        bool CanReport(string i_userID);

        UserStateData GetUserState();

        void SetUserInformed();
    }
}
