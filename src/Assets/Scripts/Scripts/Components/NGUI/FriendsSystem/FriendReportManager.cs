using BrataRen.Framework.Services.Instogram;

/// <summary>
/// The reasons a player can report another for, their texts, and the limit on reporting again;
/// the moderation service (InstogramService) gets them through its context and enforces them.
/// </summary>
public class FriendReportManager
{
	// Seconds a player waits before reporting again.
	private const int k_reportCooldownSeconds = 24 * 60 * 60;

	public static readonly ReportReason[] REPORT_REASONS = new ReportReason[]
	{
		new ReportReason("1", "Dialogs/Report_Option1"),
		new ReportReason("2", "Dialogs/Report_Option2"),
		new ReportReason("3", "Dialogs/Report_Option3"),
		new ReportReason("4", "Dialogs/Report_Option4"),
		new ReportReason("5", "Dialogs/Report_Option5"),
		new ReportReason("6", "Dialogs/Report_Option6"),
		new ReportReason("others", "Dialogs/Report_Option_Others")
	};

	private static FriendReportManager s_instance;
	public static FriendReportManager Instance
	{
		get { return s_instance ?? (s_instance = new FriendReportManager()); }
	}

	public int GetReportCooldown()
	{
		return k_reportCooldownSeconds;
	}

	public string GetReasonLocalizationKey(ReportReason reason)
	{
		return reason.text;
	}

	// The text of the reason the moderators gave for a warning or ban.
	public string GetReportReason(UserStateData userState)
	{
		foreach (ReportReason reason in REPORT_REASONS)
		{
			if (reason.id == userState.reasonId)
			{
				return I2.Loc.ScriptLocalization.Get(reason.text);
			}
		}
		return I2.Loc.ScriptLocalization.Get("Dialogs/Report_Option_Others");
	}
}
