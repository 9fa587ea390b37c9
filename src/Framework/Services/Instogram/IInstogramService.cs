namespace BrataRen.Framework.Services.Instogram {

    // Reports of players and the moderation state (warned, banned) of the current player.
    public interface IInstogramService : IService {

        ReportReason[] GetReportReasons();

        void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language);

        // False once the player has reported this user.
        bool CanReport(string i_userID);

        UserStateData GetUserState();

        void SetUserInformed();
    }
}
