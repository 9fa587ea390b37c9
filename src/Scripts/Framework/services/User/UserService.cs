using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
    /// <summary>
    /// The user of this install. The user id and the device id are made on the first run and kept in the
    /// persistency service. There is no advertising id on this device (GetIDFA answers empty).
    /// </summary>
    public class UserService : AbstractService, IUserService
    {
        private const string KEY__USER_ID = "sttg/user/userid";
        private const string KEY__DEVICE_ID = "sttg/user/deviceid";

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        private string userID;
        private string deviceID;
        private bool firstInstall;

        public UserService() : base(null)
        {
        }

        public void Awake()
        {
            userID = persistencyService.GetString(KEY__USER_ID, null);
            firstInstall = string.IsNullOrEmpty(userID);
            if (firstInstall)
            {
                userID = Guid.NewGuid().ToString("N");
                persistencyService.SetString(KEY__USER_ID, userID, true);
            }

            deviceID = persistencyService.GetString(KEY__DEVICE_ID, null);
            if (string.IsNullOrEmpty(deviceID))
            {
                deviceID = Guid.NewGuid().ToString();
                persistencyService.SetString(KEY__DEVICE_ID, deviceID, true);
            }
            des.Info("User " + userID + (firstInstall ? " (first install)" : string.Empty) + ", device " + deviceID);
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public string GetUserID()
        {
            return userID;
        }

        public string GetDeviceID()
        {
            return deviceID;
        }

        public string GetIDFA()
        {
            return string.Empty;
        }

        public bool IsFirstInstall()
        {
            return firstInstall;
        }
    }
}
