/*
 * Defines two small value types. One is a report reason with an ID, display text and editable user
 * text. The other is a user's sanction state, whose query methods compare the stored state string
 * against fixed names.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    public struct ReportReason {
        public readonly string id;
        public readonly string text;
        /// <summary>
        /// Unlike id and text, userText stays writable after construction; it defaults to an empty
        /// string.
        /// </summary>
        public string userText;

        public ReportReason(string id, string text, string userText = "") {
            this.id = id;
            this.text = text;
            this.userText = userText;
        }
    }

    /*
     * 유저 제재 상태 데이터 객체.
     */
    public struct UserStateData {
        [JsonProperty]
        internal readonly string incidentTag;
        [JsonProperty]
        internal readonly bool isInformed;
        [JsonProperty]
        public readonly long? expireTimestamp;
        [JsonProperty]
        internal readonly string reasonId;
        [JsonProperty]
        internal readonly string state;

        /// <summary>
        /// Newtonsoft builds the struct through this constructor, matching JSON keys to parameter
        /// names, because the fields are readonly.
        /// </summary>
        [JsonConstructor]
        internal UserStateData(string incidentTag, long? expireTimestamp, string state, string reasonId, bool isInformed) {
            this.incidentTag = incidentTag;
            this.isInformed = isInformed;
            this.expireTimestamp = expireTimestamp;
            this.state = state;
            this.reasonId = reasonId;
        }

        /// <summary>
        /// Sets only the state; the tag, reason and expiry are null and isInformed is false.
        /// </summary>
        internal UserStateData(string state) {
            incidentTag = null;
            isInformed = false;
            expireTimestamp = null;
            reasonId = null;
            this.state = state;
        }

        /// <summary>
        /// These are exact, case-sensitive comparisons, so a state such as "cleared" or null makes
        /// all four checks false.
        /// </summary>
        public bool IsClear() {
            return state == "CLEAR";
        }

        public bool IsWarned() {
            return state == "WARNED";
        }

        public bool IsBanned() {
            return state == "BANNED";
        }

        public bool IsBannedPermanently() {
            return state == "BANNED_PERMANENTLY";
        }

        public bool IsInformed() {
            return isInformed;
        }
    }
}
