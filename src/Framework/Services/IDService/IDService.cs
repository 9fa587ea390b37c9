/*
 * Keeps a string map of identifiers for this install and stores it as JSON under "sttg/id/idmap".
 * Start loads the map, creates and saves a ggdevice_id if none is stored, publishes it to the
 * Context, logs a summary, and only then sets initialized. Each Assign method goes through
 * assignID, which writes a platform ID once and rewrites the whole stored map. The native device
 * ID, the user ID and the IDFA are not kept in the map; they are read from the user service on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;

using Newtonsoft.Json;

namespace BrataRen.Framework.Services.IDService {
    /// <summary>
    /// Concrete implementation of IIDService interface..
    /// </summary>
    public class IDService : AbstractService, IIDService {
        
        /// <summary>
        /// Neither this field nor userService is assigned in this class. Both only carry
        /// ServiceDependency attributes, and Start uses both, so they must be set before Start
        /// runs.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistencyService;

        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

        /// <summary>
        /// This flag becomes true only at the end of Start. Until then assignID refuses every
        /// write, so an Assign call made earlier returns false and stores nothing.
        /// </summary>
        private bool                       initialized = false;
        /// <summary>
        /// readIDs replaces this with the deserialized stored map. The empty dictionary stays in
        /// use only when nothing was stored.
        /// </summary>
        private Dictionary<string, string> idMap = new Dictionary<string, string>();

        #region Service interface members

        public IDService() : base(null){
        }

        public void Awake() {
            // Intentionally left blank
        }

        /// <summary>
        /// The order matters. readIDs must fill idMap before the summary is logged and before
        /// initialized lets assignID write.
        /// </summary>
        public void Start() {
            readIDs();
            logIDServiceInformation();
            initialized = true;
        }

        public void Destroy() {
            // Intentionally left blank
        }

        #endregion

        #region Custom methods to set various ID values

        public string GetServogramUserID() {
            return userService.GetUserID();
        }

        public string GetGGDeviceID() {
            // This uses the indexer with no key check. Once Start has finished, readIDs has either
            // loaded or generated ggdevice_id, so the key exists. Before that, the Dictionary
            // indexer throws KeyNotFoundException.
            return idMap["ggdevice_id"];
        }

        /// <summary>
        /// This returns false before Start has finished, or when a non-empty apple_gamecenter_id is
        /// already stored. In the second case a different value is ignored and the first one is
        /// kept.
        /// </summary>
        public bool AssignGameCenterID(string i_gameCenterID) {
            return assignID("apple_gamecenter_id", i_gameCenterID);
        }

        public string GetGameCenterID() {
            // Unlike GetGGDeviceID, the platform getters check the key and return null for an ID
            // that was never assigned.
            return idMap.ContainsKey("apple_gamecenter_id") ? idMap["apple_gamecenter_id"] : null;
        }

        public bool AssignGooglePlayID(string i_googlePlayID) {
            return assignID("google_play_id", i_googlePlayID);
        }

        public string GetGooglePlayID() {
            return idMap.ContainsKey("google_play_id") ? idMap["google_play_id"] : null;
        }

        public bool AssignFacebookID(string i_facebookID) {
            return assignID("facebook_id", i_facebookID);
        }

        public string GetFacebookID() {
            return idMap.ContainsKey("facebook_id") ? idMap["facebook_id"] : null;
        }

        public bool AssignAmazonID(string i_amazonID) {
            return assignID("amazon_id", i_amazonID);
        }

        public string GetAmazonID() {
            return idMap.ContainsKey("amazon_id") ? idMap["amazon_id"] : null;
        }

        public string GetNativeDeviceID() {
            return userService.GetDeviceID();
        }

        public string GetIDFA() {
            return userService.GetIDFA();
        }

        #endregion

        #region Custom methods related to dynamic ID extension

        public void RegisterIDProvider(IIDProvider i_idProvider) {

        }

        public string GetID(string i_idKey) {
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The stored JSON map is the source of truth. Only ggdevice_id is checked here; the
        /// platform IDs are kept exactly as they were loaded.
        /// </summary>
        private void readIDs() {
            string idMapStr = persistencyService.GetString(
                "sttg/id/idmap", 
                null
            );

            bool gotDeviceID = false;
            // A missing or empty stored string skips deserialization and leaves the empty map. On
            // a first launch the code therefore always falls through to generating an ID.
            if (!string.IsNullOrEmpty(idMapStr)) {
                idMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(idMapStr);
                // A loaded map without ggdevice_id, or with an empty value for it, counts as
                // missing. The generated ID is then added to the loaded map, so any platform IDs
                // already stored stay in place.
                if (idMap != null && idMap.ContainsKey("ggdevice_id") && !string.IsNullOrEmpty(idMap["ggdevice_id"])) {
                    des.Info("GGDeviceID value found, reading value...");
                    gotDeviceID = true;
                }
            }

            if (!gotDeviceID) {
                // Try to generate new id
                des.Info("GGDeviceID value not found, generating new one...");
                string newID = generateGGDeviceID();
                des.Info("Generated GGDeviceID is \"" + newID + "\"");
                idMap["ggdevice_id"] = newID;

                // The map is written back only when an ID was generated. A map that loaded
                // complete is not rewritten.
                persistIDMap();
            }
            Context.Context.GetInstance().PutData(
                "ctx/idservice",
                "ggdeviceid",
                idMap["ggdevice_id"],
                false
            );
        }

        /// <summary>
        /// Builds "deviceIdOrGuid-userId-idfa-timestamp-guid" and returns the MD5Tool hash of it.
        /// If the OS device ID is null or empty, a random GUID takes its place. The trailing fresh
        /// GUID makes two calls differ even on the same device within the same second.
        /// </summary>
        private string generateGGDeviceID() {
            StringBuilder sb = new StringBuilder();

            sb.Append(
                string.IsNullOrEmpty(userService.GetDeviceID()) ?
                    Guid.NewGuid().ToString() :
                    userService.GetDeviceID()
            );

            sb.Append("-");
            sb.Append(userService.GetUserID());
            
            sb.Append("-");
            sb.Append(userService.GetIDFA());

            sb.Append("-");
            sb.Append(TimeUtils.GetEpochTimestamp());
            
            sb.Append("-");
            sb.Append(Guid.NewGuid().ToString());
            
            return MD5Tool.CalculateMD5Hash(sb.ToString());
        }

        /// <summary>
        /// TryGetValue leaves the local null when a key is absent. Both a null value and an empty
        /// string print as NOT_FOUND!.
        /// </summary>
        private void logIDServiceInformation() {
            string ggDeviceID = null;
            idMap.TryGetValue("ggdevice_id",           out ggDeviceID);
            
            string gameCenterID = null;
            idMap.TryGetValue("apple_gamecenter_id",    out gameCenterID);
            
            string googlePlayID = null;
            idMap.TryGetValue("google_play_id",         out googlePlayID);

            string amazonID = null;
            idMap.TryGetValue("amazon_id",              out amazonID);

            string fbID = null;
            idMap.TryGetValue("facebook_id",                  out fbID);

            StringBuilder sb = new StringBuilder();
            sb.Append("-- ID Service information -----------------------------------------------------------------");

            sb.Append("\n-- ggdevice_id: " + (string.IsNullOrEmpty(ggDeviceID) ? "NOT_FOUND!" : ggDeviceID));
            sb.Append("\n-- Servogram User ID: " + userService.GetUserID());
            sb.Append("\n-- IDFA: " + userService.GetIDFA());
            sb.Append("\n-- OS Device ID: " + userService.GetDeviceID());

            sb.Append("\n-- apple_gamecenter_id: " + (string.IsNullOrEmpty(gameCenterID) ? "NOT_FOUND!" : gameCenterID));
            sb.Append("\n-- google_play_id: " + (string.IsNullOrEmpty(googlePlayID) ? "NOT_FOUND!" : googlePlayID));
            sb.Append("\n-- amazon_id: " + (string.IsNullOrEmpty(amazonID) ? "NOT_FOUND!" : amazonID));
            sb.Append("\n-- facebook_id: " + (string.IsNullOrEmpty(fbID) ? "NOT_FOUND!" : fbID));
            sb.Append("\n-----------------------------------------------------------------------------------------------------------------------------------------");
                
            des.Info(sb.ToString());
        }

        /// <summary>
        /// The whole map is serialized every time, so saving one assignment also rewrites
        /// ggdevice_id and every other stored ID.
        /// </summary>
        private void persistIDMap() {
            persistencyService.SetString(
                "sttg/id/idmap",
                JsonConvert.SerializeObject(idMap),
                true
            );
        }

        /// <summary>
        /// Helper method which takes care of assigning platform specific id values, preventing values to be assigned more than once.
        /// </summary>
        /// <param name="i_idType">Type of the ID, i.e apple_game_center_id</param>
        /// <param name="i_idValue">Value of the ID</param>
        /// <returns>If the assignment process is successfull returns true, otherwise false.</returns>
        private bool assignID(string i_idType, string i_idValue){
            bool ret = false;
            // idMap is checked here because the deserialized stored map replaces the field in
            // readIDs.
            if(initialized && idMap != null){
                // Only a non-empty stored value blocks the write. A key that is present with an
                // empty string can still be filled.
                if(idMap.ContainsKey(i_idType) && !string.IsNullOrEmpty(idMap[i_idType])){
                    ret = false;
                    des.Info(i_idType + " already assigned, cannot override...");
                }else{
                    des.Info(i_idType + " assigned to " + i_idValue + "successfully...");
                    // The value is stored without checking it. A null or empty value counts as
                    // unassigned on the next call, so a later call can replace it.
                    idMap[i_idType] = i_idValue;
                    persistIDMap();
                    ret = true;
                }
            }else{
                ret = false;
            }
            return ret;
        }

        #endregion

    }

}
