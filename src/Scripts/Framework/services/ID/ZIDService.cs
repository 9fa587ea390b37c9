using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.ID;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// The ZID is the user id of this install (from the user service); asking before there is one fails.
    /// </summary>
    public class ZIDService : AbstractService, IZIDService
    {
        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        public ZIDService() : base(null)
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void GetZID(Action<string> i_onSuccess, Action i_onError)
        {
            string zid = userService != null ? userService.GetUserID() : null;
            if (string.IsNullOrEmpty(zid))
            {
                des.Warning("No ZID: the user has no id yet");
                i_onError?.Invoke();
                return;
            }
            i_onSuccess?.Invoke(zid);
        }
    }
}
