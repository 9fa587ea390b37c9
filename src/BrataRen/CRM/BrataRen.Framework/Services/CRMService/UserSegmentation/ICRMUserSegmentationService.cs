using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// The CRM segments the player belongs to.
    /// </summary>
    public interface ICRMUserSegmentationService : IService
    {
        void FetchUserSegments(Action i_onSuccess, Action i_onError);

        List<string> GetUserSegments();
    }
}
