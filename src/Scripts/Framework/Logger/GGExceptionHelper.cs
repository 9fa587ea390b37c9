using System;
using System.Collections;
using System.Linq;
using BrataRen.Framework.Logger;

/// <summary>
/// Builds the framework's exceptions from an error code, the type that raises it and its details.
/// </summary>
public static class GGExceptionHelper
{
    public static Exception CreateException(int i_errorCode, object i_details)
    {
        return CreateException(i_errorCode, null, i_details);
    }

    public static Exception CreateException(int i_errorCode, Type i_source, object i_details)
    {
        string details;
        if (i_details is Exception)
        {
            details = ((Exception)i_details).Message;
        }
        else if (i_details is IEnumerable && !(i_details is string))
        {
            details = string.Join(", ", ((IEnumerable)i_details).Cast<object>());
        }
        else
        {
            details = Convert.ToString(i_details);
        }
        string message = "GG error " + i_errorCode + (i_source != null ? " in " + i_source.Name : string.Empty) + ": " + details;
        return new GGException(i_errorCode, message);
    }
}
