using BrataRen.Framework.Http;

/// <summary>
/// Helpers for the framework's REST calls.
/// </summary>
public static class GGRESTUtils
{
    public static string CreateResponseLogString(string i_caller, string i_action, string i_url, string i_responseAsText, HttpError i_error, string i_errorPayload)
    {
        return string.Format("{0} [{1}] {2} -> error: {3}, response: {4}, error payload: {5}",
            i_caller, i_action, i_url, i_error, i_responseAsText, i_errorPayload);
    }
}
