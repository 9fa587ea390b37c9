using System;

namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// An error of the framework, with its error code.
    /// </summary>
    public class GGException : Exception
    {
        public GGException(int i_errorCode, string i_message) : base(i_message)
        {
            ErrorCode = i_errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
