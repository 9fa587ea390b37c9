using System;

namespace BrataRen.Framework.Services.ID
{
    /// <summary>
    /// The user's ZID, the id the messaging and live event backends know the user by.
    /// </summary>
    public interface IZIDService
    {
        void GetZID(Action<string> i_onSuccess, Action i_onError);
    }
}
