/*
 * Unity demo component that reads Jira metadata and files an issue with attachments through
 * IssueReporter. Credentials from the inspector are set once in Start, before either event handler
 * is used. Event_GetFromJira logs the metadata fetched from the URL in the input field.
 * Event_PostToJira runs a coroutine that captures a screenshot and creates an issue from the
 * inspector fields and input texts. After a one-second wait it attaches a generated text and the
 * screenshot to the new issue key. If creation fails, the attachments are skipped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.Services.Jira.Example
{
    public class JiraExample : MonoBehaviour
    {
        [Header("Credentials")]
        public string _username;
        public string _password;

        [Header("Issue Fields")]
        public string _projectKey;
        public string _issueType;
        public string _fixVersion;
        public string _assignee;

        [Header("UI")]
        public InputField _inputUrl;
        public InputField _inputSummary;
        public InputField _inputDescription;

        private void Awake()
        {
            // Pre-filled in Awake; the user may edit it before Event_GetFromJira reads it.
            _inputUrl.text = "https://issue-tracker.example/rest/api/2/issue/createmeta";
        }

        private void Start()
        {
            // Configure issue submitter with Jira account credentials
            IssueReporter.SetAccountCredentials(_username, _password);
        }

        public void Event_GetFromJira()
        {
            string url = _inputUrl.text;
            Debug.Log($"Getting Jira metadata, url={url}");
            StartCoroutine(IssueReporter.Coroutine_GetMetadata(url, 
                (result, json) =>
                {
                    Debug.Log($"Received Jira metadata: {json}");
                }));
        }

        public void Event_PostToJira()
        {
            StartCoroutine(CreateIssueWithAttachments());
        }

        private IEnumerator CreateIssueWithAttachments()
        {
            // Provide required issue fields
            var fields = new IssueFields
            {
                projectKey = _projectKey,
                issueType = _issueType,
                fixVersion = _fixVersion,
                assignee = _assignee
            };

            // Take screenshot
            Debug.Log("[JiraExample] Capturing screenshot...");
            // On mobile, Unity resolves a bare filename against persistentDataPath, while
            // elsewhere the full path is given. Both cases therefore write to the same file that
            // filesList later reads. The capture happens later in the frame, not during this call.
            ScreenCapture.CaptureScreenshot(Application.isMobilePlatform ? "screenshot.png" : $"{GetPathToScreenshotFiles()}/screenshot.png");

            // Create new issue
            Debug.Log("[JiraExample] Creating issue...");
            // A coroutine cannot return values, so the callback writes into these locals. If the
            // callback never runs, issueResult stays false and the run counts as a failure.
            bool issueResult = false;
            string issueKey = null;
            yield return IssueReporter.Coroutine_CreateIssue(fields, _inputSummary.text, _inputDescription.text, 
                (result, key) =>
                {
                    issueResult = result;
                    issueKey = key;
                });

            if (issueResult)
            {
                Debug.Log($"[JiraExample] Created issue, key={issueKey}");

                // Attach files to an issue
                yield return new WaitForSeconds(1f);

                // Pairs an attachment name with text built from the issue key returned above.
                var attachmentsDictionary = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "hello_jira.txt", $"Hello, Jira issue {issueKey}" },
                };

                // This is the same path the screenshot was written to on every platform.
                var filesList = new System.Collections.Generic.List<string>
                {
                    $"{GetPathToScreenshotFiles()}/screenshot.png",
                };

                Debug.Log($"[JiraExample] Attaching files to issue, key={issueKey}");
                yield return IssueReporter.Coroutine_AttachFilesToIssue(issueKey, attachmentsDictionary, filesList, 
                    (result, response) => {
                    if (result)
                    {
                        Debug.Log($"[JiraExample] Successfully attached files, response={response}");
                    }
                    else
                    {
                        Debug.LogError($"[JiraExample] Failed to attach files, reason={response}");
                    }
               });
            }
            else
            {
                Debug.LogError("[JiraExample] Failed to create new issue, skipping attachments.");
            }
        }

        private string GetPathToScreenshotFiles()
        {
            return Application.persistentDataPath;
        }
    }
}
