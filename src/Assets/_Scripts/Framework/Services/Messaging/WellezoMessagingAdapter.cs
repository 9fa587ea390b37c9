/*
 * Registers this device's push token with a remote messaging endpoint. The constructor builds its
 * own HTTP adapter and subscribes to a database key for token updates, which it only logs.
 * SavePushNotificationContact checks permission, availability and token, then fetches a ZID
 * asynchronously. The ZID goes into both the PUT URL and a signed Authorization header, which
 * CreateHeaders builds from an HMAC-SHA256 over the ZID, the app id and an expiry time. The
 * response is only logged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BrataRen.Framework.Core;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.MergeDragons;
using I2.Loc;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Messaging
{
    public class WellezoMessagingAdapter : AbstractMessagingAdapter
    {
        /// <summary>
        /// Credentials used by GetURL and CreateHeaders: AppKey and AppSecret together form the
        /// HMAC key, AppId also goes out as a header and in the URL, and PushSenderId is sent as
        /// product_id in the body.
        /// </summary>
        private const string AppId = "YOUR_APP_ID";
        private const string AppKey = "YOUR_APP_KEY";
        private const string AppSecret = "YOUR_APP_SECRET";
        private const string PushSenderId = "YOUR_PUSH_SENDER_ID";

        private IHttpAdapter httpAdapter;

        public WellezoMessagingAdapter()
        {
            ICoroutineController coroutineController = new CoroutineContollerImpl();
            // Each adapter instance creates its own coroutine controller and HTTP adapter, and
            // only SavePushNotificationContact uses them.
            httpAdapter = new HttpAdapterUnityImpl(coroutineController, 15f);
            // Subscribes OnKeyDeviceTokenReceived to this key, but the handler only logs. A new
            // token is therefore not sent until SavePushNotificationContact is called again.
            LorraVex.GetDB().AddListener<object>("wellezo_device_token",OnKeyDeviceTokenReceived);
        }

        private void OnKeyDeviceTokenReceived(object key, object value)
        {
            logger.Debug("Token received: " + key + ": " + value);
        }

        public override void SavePushNotificationContact()
        {
            // The three guards run in this order and each one logs and returns without any
            // callback, so the caller gets no signal that nothing was sent.
            if (!LorraVex.GetPushNotification().HasPermission())
            {
                logger.Debug("Has no permission for notifications, can't save push notification contact");
                return;
            }
            
            if (!LorraVex.GetPushNotification().IsAvailable())
            {
                logger.Debug("Service is not available, can't save push notification contact");
                return;
            }

            if (LorraVex.GetPushNotification().GetToken() == null)
            {
                logger.Debug("Token is null, can't save push notification contact");
                return;
            }

            // GetZID reports asynchronously: the first delegate receives the ZID and does the
            // upload, and the second runs when no ZID is obtained and only logs.
            LorraVex.GetZIDService().GetZID(delegate(string zid)
            {
                // The token is read again here, inside the callback, so the body carries whatever
                // token is current when the ZID arrives rather than the value checked above.
                Dictionary<string, string> content = new Dictionary<string, string>
                {
                    {"client_id", "3"},
                    {"device_id", LorraVex.GetUserService().GetDeviceID()},
                    {"locale", LocalizationManager.CurrentLanguageCode},
                    {"platform", "GCM"},
                    {"product_id", PushSenderId},
                    {"token", LorraVex.GetPushNotification().GetToken()},
                };

                logger.Debug("ZID: " + zid);
                // Logs a hand-built copy of the body; what is actually sent is the serialized
                // dictionary below.
                logger.Debug("{ \"client_id\": \"3\",  \"device_id\": \"" + LorraVex.GetUserService().GetDeviceID() + "\",  \"locale\": \"" + LocalizationManager.CurrentLanguageCode + "\",  \"platform\": \"GCM\",  \"product_id\": \"" + PushSenderId + "\",  \"token\": \"" + LorraVex.GetPushNotification().GetToken() + "\"} ");
                
                // Serializes the dictionary to a flat JSON object of string values, then encodes
                // it as UTF-8 for the PUT body.
                string jsonStr = JsonConvert.SerializeObject(content);
                byte[] bodyRaw = String.IsNullOrEmpty(jsonStr) ? null : System.Text.Encoding.UTF8.GetBytes(jsonStr);

                // The URL and the headers both depend on the ZID, so they are built on each call
                // inside the callback.
                string url = GetURL(zid);
                
                // The response callback only logs the outcome, errors included; nothing is retried
                // or passed back to the caller.
                httpAdapter.Put(url, bodyRaw, delegate(string i_responseAsText, HttpError i_error, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_responseHTTPHeader)
                {
                    logger.Info(GGRESTUtils.CreateResponseLogString(typeof(WellezoMessagingAdapter).ToString(), "save-push-notification-contact", url, i_responseAsText, i_error, i_errorPayload));
                    logger.Debug(i_responseAsText);
                }, false, CreateHeaders(zid));


            }, delegate
            {
                     logger.Debug("Could not get ZID. Push notification contact could not be set.");
            });
        }

        private string GetURL(string zid)
        {
            // AppId and the ZID fill the two path segments; app id A and ZID Z give
            // .../app/A/channel/pn/id/Z.
            return string.Format("https://api.messaging.example/messaging/v1/app/{0}/channel/pn/id/{1}", AppId, zid);
        }

        /// <summary>
        /// Builds the signed header set. The token is the base64 of "&lt;lowercase hex
        /// HMAC&gt;|gram|&lt;zid&gt;|&lt;AppId&gt;|&lt;epoch&gt;", where the HMAC-SHA256 key is
        /// "&lt;AppSecret&gt;|&lt;AppKey&gt;" and the signed text is everything after the first
        /// bar, so the plain text travels next to its hash.
        /// </summary>
        private Dictionary<string, string> CreateHeaders(string zid)
        {
            string appKey = AppKey;
            string secret = AppSecret;
            string magic = secret + "|" + appKey;
            // The epoch is now plus 24 hours, converted by ToEpochSeconds, so each header carries
            // a time one day ahead; calls made in different seconds produce different headers.
            long epoch = (DateTime.Now + new TimeSpan(24, 0, 0)).ToEpochSeconds();
            string plainTextStr = String.Format("gram|{0}|{1}|{2}", zid, AppId, epoch);

            var key = Encoding.UTF8.GetBytes(magic); //put data in byte arrays and compute hash
            var data = Encoding.UTF8.GetBytes(plainTextStr);
            byte[] hash = ComputeHMACSHA256Hash(key, data);

            // ToHexString yields uppercase pairs, hence ToLower here; a 32-byte SHA-256 hash
            // becomes 64 hex characters.
            string value = ToHexString(hash);
            var trim = value.ToLower() + "|" + plainTextStr;

            string encodedTrim = Base64Encode(trim);

            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"Authorization", "token " + encodedTrim},
                {"app-id", AppId},
                {"auth-type", "user"},
                {"content-type", "application/json"},
            };
            
            logger.Debug("Authorization header created");

            return headers;
        }

        /// <summary>
        /// Takes the UTF-8 bytes of the text and base64-encodes them; used only for the
        /// Authorization token.
        /// </summary>
        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        private static byte[] ComputeHMACSHA256Hash(byte[] key, byte[] data)
        {
            byte[] hash;
            // The using block disposes the HMAC object once the hash is computed; HMACSHA256
            // accepts a key of any length.
            using (HMACSHA256 hmacsha256 = new HMACSHA256(key)) 
            {
                hash = hmacsha256.ComputeHash(data);
            }
            return hash;
        }

        /// <summary>
        /// Appends two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF"; an empty array
        /// gives an empty string.
        /// </summary>
        private static String ToHexString(byte[] bytes)
        {
            string hexString = string.Empty;
            for (int i = 0; i < bytes.Length; i++)
            {
                hexString += bytes[i].ToString("X2");
            }
            return hexString;
        }
    }
}
