using BrataRen.Framework.Services.Instogram;

/// <summary>
/// The reasons a player can report another for (each known by its text's term, as the report dialog sends it), and the
/// limit on reporting again; the moderation service (InstogramService) gets them through its context and enforces them.
/// </summary>
public class FriendReportManager
{
	public static readonly ReportReason[] REPORT_REASONS = new ReportReason[]
	{
		new ReportReason("Dialogs/Report_Option1", "Dialogs/Report_Option1"),
		new ReportReason("Dialogs/Report_Option2", "Dialogs/Report_Option2"),
		new ReportReason("Dialogs/Report_Option3", "Dialogs/Report_Option3"),
		new ReportReason("Dialogs/Report_Option4", "Dialogs/Report_Option4"),
		new ReportReason("Dialogs/Report_Option5", "Dialogs/Report_Option5"),
		new ReportReason("Dialogs/Report_Option6", "Dialogs/Report_Option6"),
		new ReportReason("Dialogs/Report_Option_Others", "Dialogs/Report_Option_Others")
	};

	private static FriendReportManager s_instance;
	public static FriendReportManager Instance
	{
		get { return s_instance ?? (s_instance = new FriendReportManager()); }
	}

	// The game sets no time a player waits before reporting the same user again.
	public int GetReportCooldown()
	{
		return 0;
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
