/*
 * Builds payloads for the app's server calls and sends them through SendSigned or
 * SendSignedWithPath, which differ only in how the URL is formed. Each public Post method fills a
 * new dictionary with its own fields. The sender then adds shared device, user, template and
 * version fields, serializes the payload to JSON, runs it through Hasher.eod with a key from
 * ComputeSignature, and posts it with a country header. Replies go through Hasher.eof with a
 * freshly computed key and become an ApiResponse; transport errors become a failed ApiResponse,
 * and both reach the caller's callback. The static UseDirectRoute flag is shared state:
 * PostUserList writes it and PostOrder reads it to choose the sender.
 */
using AiChat;
using Admissions;
using Chat;
using Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenteVia;

namespace App.Navigation
{
    class ApiClient
    {
        public const string BaseUrl = "https://www.quizservice.example/restapi/app/";
        public const string FunctionUrlTemplate = "https://functions.quizservice.example/app/{0}";
        public const string SyncPath = "sync";
        public const string FeedbackPath = "feedback";
        public const string ErrorReportPath = "error_report";
        public const string PinActivationPath = "pin_activation";
        public const string PayOnlinePath = "pay_online";
        public const string SalesPointPath = "sales_point";
        public const string PriceListPath = "price_list";
        public const string ChallengeStartPath = "challenge_start";
        public const string ChallengeSubmitPath = "challenge_submit";
        public const string ChallengeScoreboardPath = "challenge_scoreboard";
        public const string LeaderboardPath = "leaderboard";
        public const string NotifyPath = "notify";
        public const string PaymentStatusPath = "payment_status";
        public const string ChatCompletionPath = "chat_completion_v2";
        public const string ChatMediaPath = "chat_media";
        public const string BuyTokenPath = "buy_token";
        public const string VerifyTokenAccountPath = "verify_token_account";
        public const string ResetTokenAccountPath = "reset_token_account";
        public const string FetchTokenHistoryPath = "fetch_token_history";
        public const string ContentDownloadPath = "content_download";
        public const string UploadUserDataPath = "upload_user_data";
        /// <summary>
        /// Shared by every instance and starts true. Each PostUserList call rewrites it to match
        /// whether the current user has a username, and PostOrder reads it to choose its sender.
        /// PostOrder's route therefore depends on the most recent PostUserList call.
        /// </summary>
        public static bool UseDirectRoute = true;

        public void PostSingleField(string key, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload =
                new Dictionary<string, object>();
            payload.Add(StringTable.wrl(), key);
            this.SendSigned(StringTable.wrm(), payload, callback);
        }

        /// <summary>
        /// The key becomes a suffix of the path (StringTable.wro() + key) rather than a payload
        /// field; only vendor travels in the body.
        /// </summary>
        public void PostToPath(string key, string vendor, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload =
                new Dictionary<string, object>();
            payload.Add(StringTable.wrn(), vendor);
            string path = StringTable.wro() + key;
            this.SendSigned(path, payload, callback);
        }

        public void PostById(int userId, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.tyu(), userId);

            // Always goes through SendSignedWithPath, whatever UseDirectRoute holds.
            this.SendSignedWithPath(StringTable.wrp(), payload, (result) => {
                if (result.IsSuccess())
                {
                    // GetList gives null when the tjx key is missing and an empty list when its
                    // value is not a JSON array, and ImportResults receives that. The caller's
                    // callback runs only from the import's completion callback. It gets a new
                    // success response carrying StringTable.GetString85() instead of the server
                    // data.
                    ChallengeResultRepository.ImportResults(result.GetList<Dictionary<string, object>>(StringTable.tjx()), () => {
                        ApiResponse response = new ApiResponse(true, StringTable.GetString85());
                        callback?.Invoke(response);
                    });
                    return;
                }
                // Failed responses reach the caller unchanged.
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// The route comes from the static UseDirectRoute, which stays true until a PostUserList
        /// call for a user without a username sets it false.
        /// </summary>
        public void PostOrder(int userId, double otpPin, int newPassword, Dictionary<string, Dictionary<string, object>> fields, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.tyu(), userId);
            payload.Add(StringTable.usi(), otpPin);
            payload.Add(StringTable.usj(), newPassword);
            payload.Add(StringTable.ush(), fields);
            if (UseDirectRoute)
            {
                this.SendSignedWithPath(StringTable.wrq(), payload, callback);
            } else
            {
                this.SendSigned(StringTable.wrq(), payload, callback);
            }


        }


        /// <summary>
        /// Chooses the sender by whether the current user has a username and stores that choice in
        /// UseDirectRoute. This also changes the route of every later PostOrder call until the next
        /// PostUserList.
        /// </summary>
        public void PostUserList(int userId, List<string> feedbacks, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.tyu(), userId);
            payload.Add(StringTable.utl(), feedbacks);
            if (UserRepository.GetCurrentUser().IsUsernameSet())
            {
                UseDirectRoute = true;
                this.SendSignedWithPath(StringTable.wrr(), payload, callback);
            }
            else
            {
                UseDirectRoute = false;
                this.SendSigned(StringTable.wrr(), payload, callback);
            }
        }

        public void PostPair(string msg, string stacktraces, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.uim(), msg);
            payload.Add(StringTable.umv(), stacktraces);
            this.SendSigned(StringTable.wrs(), payload, callback);
        }

        /// <summary>
        /// Unlike PostById, the id goes under the upe key and the call uses SendSigned.
        /// </summary>
        public void PostIdOnly(int userId, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.upe(), userId);
            this.SendSigned(StringTable.wrt(), payload, callback);
        }

        /**
         * Sync data
         */
        public void UploadPendingRecords(Action<ApiResponse> callback)
        {
            // KeyStore.ifn() is sent under the wru key; the value that KeyStore.iew later stores
            // is read from the reply under that same key.
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.wru(), KeyStore.ifn());
            // Declared outside both delegates so the send callback marks exactly the records that
            // were collected. Records stored as unsent after the collection stay unsent until the
            // next upload.
            List<VATable> pendingRecords = new List<VATable>();
            // The first delegate gathers score maps, usage counts and the messages of unsent
            // VATable records. The second delegate sends the payload, so it relies on running
            // after the first has filled payload and pendingRecords.
            AsyncInvoker.RunThenAsync(delegate ()
            {
                payload.Add(StringTable.xtz(), ScoreRepository.GetScoreMaps());
                payload.Add(StringTable.xua(), UsageRepository.GetUsageCounts());
                pendingRecords.AddRange(VATableRepository.GetBySent(false));
                List<string> messages = new List<string>();
                foreach (VATable record in pendingRecords)
                {
                    messages.Add(record.Message);
                }
                payload.Add(StringTable.xub(), messages);
            }, delegate ()
            {
                this.SendSigned(StringTable.wei(), payload, delegate (ApiResponse result)
                {
                    if (result.IsSuccess())
                    {
                        // Records are marked sent only after a successful reply; after a failure
                        // they are collected again on the next upload.
                        foreach (VATable item in pendingRecords)
                        {
                            item.Sent = 1;
                        }
                        // When nothing was pending, UpdateItems is skipped and VATableRepository
                        // is not written.
                        if (pendingRecords.Count > 0)
                        {
                            VATableRepository.UpdateItems(pendingRecords, null);
                        }
                        if (result.HasKey(StringTable.tjx()))
                        {
                            // The tjx value is converted to a string-to-string map, so the usage
                            // and notification entries arrive as JSON text and are deserialized a
                            // second time below.
                            Dictionary<string, string> data = (Dictionary<string, string>)result.GetValue<Dictionary<string, string>>(StringTable.tjx());
                            // Each block has its own try, so bad usage data does not stop the
                            // notifications. Errors are dropped without changing the result passed
                            // to callback.
                            try
                            {
                                if (data != null && data.ContainsKey(StringTable.xua()))
                                {
                                    Dictionary<string, string> usage = new Dictionary<string, string>();
                                    usage = JsonConvert.DeserializeObject<Dictionary<string, string>>(data[StringTable.xua()]);
                                    UsageRepository.MergeUsageCounts(usage, null);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                if (data != null && data.ContainsKey(StringTable.xey()))
                                {
                                    List<Dictionary<string, string>> notifications = new List<Dictionary<string, string>>();
                                    notifications = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(data[StringTable.xey()]);
                                    // The second argument is true only when the top-level reply
                                    // has the xtp key.
                                    PushNotification.PublishRecent(notifications, result.HasKey(StringTable.xtp()));
                                    // This runs after PublishRecent. If the wru entry is missing
                                    // or not a number, the notifications are already published and
                                    // only this store is skipped.
                                    KeyStore.iew(Convert.ToInt64(data[StringTable.wru()]));
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The caller gets the original server response on success and on failure
                        // alike.
                        callback?.Invoke(result);
                        return;
                    }
                    callback?.Invoke(result);
                });
            });
        }

        /// <summary>
        /// One StringTable.wrv() value serves as both the payload key and the path.
        /// </summary>
        public void PostDictionary(Dictionary<string, string> tables, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.wrv(), tables);
            this.SendSigned(StringTable.wrv(), payload, callback);
        }

        public void PostDictionaryAlt(Dictionary<string, string> tables, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.wrw(), tables);
            this.SendSigned(StringTable.wrx(), payload, callback);
        }

        public void PostCredentials(string paymentMethod, string code, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.uot(), paymentMethod);
            payload.Add(StringTable.uug(), code);
            this.SendSigned(StringTable.wry(), payload, callback);
        }

        public void PostThreeFields(string paymentMethod, string senderDetails, string salesPointUsername, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.uox(), paymentMethod);
            payload.Add(StringTable.uug(), senderDetails);
            payload.Add(StringTable.wrz(), salesPointUsername);
            this.SendSigned(StringTable.wsa(), payload, callback);
        }

        public void PostTwoFields(string code, string msg, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add(StringTable.uoy(), code);
            payload.Add(StringTable.uoz(), msg);
            this.SendSigned(StringTable.wsb(), payload, callback);
        }

        /// <summary>
        /// The body still carries the shared fields that SendSigned adds.
        /// </summary>
        public void PostEmpty(Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            this.SendSigned(StringTable.wsc(), payload, callback);
        }

        /// <summary>
        /// The wsd key carries a category here but an auth token in PostAmount and
        /// PostTokenAccount.
        /// </summary>
        public void PostSingleValue(string category, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.wsd()] = category;
            this.SendSigned(StringTable.wse(), payload, callback);
        }

        /// <summary>
        /// scores goes under the same upe key that PostIdOnly uses for a user id.
        /// </summary>
        public void PostIdAndName(int scores, string category, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.upe()] = scores;
            payload[StringTable.wsd()] = category;
            this.SendSigned(StringTable.wsf(), payload, callback);
        }


        public void PostValueOnly(string category, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.wsd()] = category;
            this.SendSigned(StringTable.wsg(), payload, callback);
        }

        /// <summary>
        /// Creates a new LectureSettingsModel on each call and sends its model and auth token next
        /// to the challenge and diff. The auth token takes the wsd key that other calls use for
        /// category.
        /// </summary>
        public void PostAmount(Dictionary<string, object> challenge, float diff, Action<ApiResponse> callback)
        {
            LectureSettingsModel settings = new LectureSettingsModel();
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.wsh()] = challenge;
            payload[StringTable.wsi()] = diff;
            payload[StringTable.wsj()] = settings.GetModel();
            payload[StringTable.wsd()] = settings.GetAuthToken();
            this.SendSigned(StringTable.wsk(), payload, callback);
        }


        /// <summary>
        /// Follows PostAmount but sends only the auth token from a new LectureSettingsModel,
        /// alongside chatType and message.
        /// </summary>
        public void PostTokenAccount(string chatType, string message, Action<ApiResponse> callback)
        {
            LectureSettingsModel settings = new LectureSettingsModel();
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.vms()] = chatType;
            payload[StringTable.wsl()] = message;
            payload[StringTable.wsd()] = settings.GetAuthToken();
            this.SendSigned(StringTable.wsm(), payload, callback);
        }

        public void PostList(List<string> paths, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.wsn()] = paths;
            this.SendSigned(StringTable.wso(), payload, callback);
        }

        public void PostQuery(string id, Action<ApiResponse> callback)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[StringTable.wsp()] = id;
            this.SendSigned(StringTable.wsq(), payload, callback);
        }

        /**
         * Send the API call
         */
        public void SendSigned(string func, Dictionary<string, object> values, Action<ApiResponse> callback)
        {
            // These Add calls change the caller's dictionary and throw ArgumentException if a key
            // is already present. A payload dictionary can therefore be sent only once, and
            // callers must not set these keys themselves.
            values.Add(StringTable.wsr(), Chat.DeviceInfo.GetInstance().BuildPayload());
            values.Add(StringTable.wss(), Chat.DeviceInfo.GetInstance().GetUserInfo());
            values.Add(StringTable.wst(), AppState.BuildTemplateValues());
            values.Add(StringTable.uue(), UserRepository.GetCurrentUser().GetFieldMap());
            values.Add(StringTable.vzo(), AppState.VersionNumber);
            // The path is appended directly to the StringTable.wsu() base, whereas
            // SendSignedWithPath inserts it into the StringTable.wsv() format string.
            string url = StringTable.wsu() + func;
            string json = JsonConvert.SerializeObject(values);
            // The key comes from AppState.SelectedCountry at this moment, and HandleResponse
            // derives it again when the reply arrives.
            string key = ComputeSignature();
            string crypted = Hasher.eod(json, key);
            // When Hasher.eod returns null, the body falls back to StringTable.GetString3() and
            // the request is still sent.
            if(crypted == null)
            {
                crypted = StringTable.GetString3();
            }
            // Both outcomes end in an ApiResponse handed to callback: a reply body through
            // HandleResponse, a transport error through HandleError.
            HttpHelper.SendWithBody(StringTable.GetString79(), url, crypted, BuildHeaders(), 
            (result) => {
                this.HandleResponse(result, callback);
            }, 
            (result) => {
                this.HandleError(result, callback);
            }
            );

        }

        /// <summary>
        /// Matches SendSigned except that func is placed into the StringTable.wsv() format string
        /// with string.Format. The same payload mutation and duplicate-key rule apply.
        /// </summary>
        public void SendSignedWithPath(string func, Dictionary<string, object> values, Action<ApiResponse> callback)
        {
            values.Add(StringTable.wsr(), Chat.DeviceInfo.GetInstance().BuildPayload());
            values.Add(StringTable.wss(), Chat.DeviceInfo.GetInstance().GetUserInfo());
            values.Add(StringTable.wst(), AppState.BuildTemplateValues());
            values.Add(StringTable.uue(), UserRepository.GetCurrentUser().GetFieldMap());
            values.Add(StringTable.vzo(), AppState.VersionNumber);
            string url = string.Format(StringTable.wsv(), func);
            string json = JsonConvert.SerializeObject(values);
            string key = ComputeSignature();
            string crypted = Hasher.eod(json, key);
            if (crypted == null)
            {
                crypted = StringTable.GetString3();
            }
            HttpHelper.SendWithBody(StringTable.GetString79(), url, crypted, BuildHeaders(), 
            (result) => {
                this.HandleResponse(result, callback);
            }, 
            (result) => {
                this.HandleError(result, callback);
            }
            );
        }

        /// <summary>
        /// A null body gives a failure with the wsw message. A null from Hasher.eof, or any
        /// exception while decoding or parsing, gives the wsx message. A parsed dictionary goes to
        /// the ApiResponse dictionary constructor, which reads status and message itself.
        /// </summary>
        private void HandleResponse(string result, Action<ApiResponse> callback)
        {
            ApiResponse response = new ApiResponse(false, StringTable.GetString3());
            if(result == null)
            {
                response = new ApiResponse(false, StringTable.wsw());
            } else
            {
                try
                {
                    result = Hasher.eof(result, ComputeSignature());
                    if (result != null)
                    {
                        Dictionary<string, object> values = new Dictionary<string, object>();
                        values = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
                        response = new ApiResponse(values);
                    } else
                    {
                        response = new ApiResponse(false, StringTable.wsx());
                    }
                }
                catch (Exception)
                {
                    response = new ApiResponse(false, StringTable.wsx());
                }    
            }
            // The callback runs outside the try, so an exception thrown by the caller's callback
            // propagates instead of becoming a failed response.
            callback?.Invoke(response);
        }

        /// <summary>
        /// The error text is ignored; every transport failure gives the same StringTable.wsy()
        /// message.
        /// </summary>
        private void HandleError(string error, Action<ApiResponse> callback)
        {
            ApiResponse response = new ApiResponse(false, StringTable.wsy());
            callback?.Invoke(response);
        }

        /**
         * Returns the request headers
         */
        private Dictionary<string, string> BuildHeaders()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // A single header whose value is the StringTable.wta() prefix followed by
            // AppState.SelectedCountry.
            headers.Add(StringTable.wsz(), StringTable.wta() + AppState.SelectedCountry);
            return headers;
        }

        /**
         * Obtain dynamic crypt key
         */
        public string ComputeSignature()
        {
            // The country code is doubled, passed through ShuffleCharacters and Hasher.eoe,
            // reversed, and cut to its first 32 characters; Substring throws if the result is
            // shorter than 32. Request and reply match only while SelectedCountry and
            // ShuffleCharacters give the same output on both calls.
            return StringExtensions.Reverse(Hasher.eoe(StringExtensions.ShuffleCharacters(AppState.SelectedCountry + AppState.SelectedCountry))).Substring(0, 32);
        }
    }
}
