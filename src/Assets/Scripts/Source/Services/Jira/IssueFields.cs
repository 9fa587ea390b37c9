/// <summary>
/// The fields a new Jira issue is filed with.
/// </summary>
public class IssueFields
{
    public string projectKey { get; set; }
    public string issueType { get; set; }
    public string fixVersion { get; set; }
    public string assignee { get; set; }
}
