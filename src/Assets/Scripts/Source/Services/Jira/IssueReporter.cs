using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Files issues in Jira over its REST API (api/2): metadata, new issues, attachments. Coroutines: yield them from StartCoroutine.
/// The Jira address is a setting: the JIRA_URL environment variable.
/// </summary>
public static class IssueReporter
{
    private static readonly HttpClient s_http = new HttpClient();
    private static string s_authorization;

    private static string BaseUrl
    {
        get { return (Environment.GetEnvironmentVariable("JIRA_URL") ?? BrataRen.Framework.Http.GGEnvironment.ResolveUrl("https://issue-tracker.example")).TrimEnd('/'); }
    }

    public static void SetAccountCredentials(string username, string password)
    {
        s_authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
    }

    public static IEnumerator Coroutine_GetMetadata(string url, Action<bool, string> onDone)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, url), onDone);
    }

    // onDone gets (success, key of the new issue).
    public static IEnumerator Coroutine_CreateIssue(IssueFields fields, string summary, string description, Action<bool, string> onDone)
    {
        var issue = new JObject
        {
            ["fields"] = new JObject
            {
                ["project"] = new JObject { ["key"] = fields.projectKey },
                ["issuetype"] = new JObject { ["name"] = fields.issueType },
                ["summary"] = summary,
                ["description"] = description
            }
        };
        if (!string.IsNullOrEmpty(fields.fixVersion))
            issue["fields"]["fixVersions"] = new JArray(new JObject { ["name"] = fields.fixVersion });
        if (!string.IsNullOrEmpty(fields.assignee))
            issue["fields"]["assignee"] = new JObject { ["name"] = fields.assignee };

        var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/rest/api/2/issue")
        {
            Content = new StringContent(issue.ToString(Formatting.None), Encoding.UTF8, "application/json")
        };
        return Send(request, (ok, body) =>
        {
            string key = null;
            if (ok)
            {
                try { key = (string)JObject.Parse(body)["key"]; } catch (JsonException) { ok = false; }
            }
            onDone(ok, ok ? key : body);
        });
    }

    // Attaches texts (file name -> content) and files (paths) to an issue.
    public static IEnumerator Coroutine_AttachFilesToIssue(string issueKey, Dictionary<string, string> texts, List<string> files, Action<bool, string> onDone)
    {
        var content = new MultipartFormDataContent();
        if (texts != null)
            foreach (KeyValuePair<string, string> text in texts)
                content.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text.Value)), "file", text.Key);
        if (files != null)
            foreach (string path in files)
                if (File.Exists(path))
                    content.Add(new ByteArrayContent(File.ReadAllBytes(path)), "file", Path.GetFileName(path));

        var request = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/rest/api/2/issue/" + issueKey + "/attachments") { Content = content };
        request.Headers.Add("X-Atlassian-Token", "no-check");
        return Send(request, onDone);
    }

    private static IEnumerator Send(HttpRequestMessage request, Action<bool, string> onDone)
    {
        if (s_authorization != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", s_authorization);

        Task<HttpResponseMessage> send = s_http.SendAsync(request);
        while (!send.IsCompleted)
            yield return null;
        if (send.IsFaulted || send.IsCanceled)
        {
            onDone(false, send.Exception != null ? send.Exception.GetBaseException().Message : "cancelled");
            yield break;
        }

        Task<string> read = send.Result.Content.ReadAsStringAsync();
        while (!read.IsCompleted)
            yield return null;
        onDone(send.Result.IsSuccessStatusCode && !read.IsFaulted, read.IsFaulted ? read.Exception.GetBaseException().Message : read.Result);
    }
}
