using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Asks the CRM backend which offer an experiment assigns to the player.
    /// </summary>
    public interface ICRMServiceForOffer : IService
    {
        /// <param name="i_onSuccess">called with the offer, or with null when the experiment assigns none</param>
        void GetOffer(string i_experimentID, Dictionary<string, object> i_attributes, Action<CRMOffer> i_onSuccess, Action<string> i_onError);
    }
}
