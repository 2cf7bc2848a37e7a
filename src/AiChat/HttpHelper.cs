using App;
using Dialogs;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;

namespace AiChat
{
    /// <summary>
    /// Static helper with no state of its own; every request builds its own RestClient, so calls
    /// share no client or cookies.
    /// </summary>
    class HttpHelper
    {
        /// <summary>
        /// HTTP GET method name.
        /// </summary>
        public const string GetVerb = "GET";

        /// <summary>
        /// HTTP POST method name.
        /// </summary>
        public const string PostVerb = "POST";

        /// <summary>
        /// Send API request to the API base URL and default headers.
        /// Note: The request is sent without body and custom headers.
        /// </summary>
        /// <param name="method">HTTP method name</param>
        /// <param name="baseUrl">Base URL of the API</param>
        /// <param name="successCallback">Success callback function</param>
        /// <param name="errorCallback">Error callback function</param>
        public static void Send(string method, string baseUrl, System.Action<String> successCallback, System.Action<String> errorCallback)
        {
            // Empty dictionaries stand in for body and headers so the shared overload can iterate
            // them without null checks.
            Send(method, baseUrl, new Dictionary<string, string>(), new Dictionary<string, string>(), successCallback, errorCallback);
        }

        /// <summary>
        /// Send API request to the API base URL and default headers.
        /// Note: Request body will be sent as form data.
        /// </summary>
        /// <param name="method">HTTP method name</param>
        /// <param name="baseUrl">Base URL of the API</param>
        /// <param name="body">Request dictionary data in form data</param>
        /// <param name="customHeaders">Custom headers in dictionary</param>
        /// <param name="successCallback">Success callback function</param>
        /// <param name="errorCallback">Error callback function</param>
        public static void Send(string method, string baseUrl, Dictionary<string, string> body, Dictionary<string, string> customHeaders, System.Action<String> successCallback, System.Action<String> errorCallback)
        {
            // Enum.Parse here is case-sensitive, so the method name must match a RestSharp Method
            // member exactly; an unknown name throws before anything is sent.
            RestRequest request = new RestRequest((Method)Enum.Parse(typeof(Method), method));
            request.AddHeader(StringTable.GetString77(), StringTable.GetString78());
            // Each entry becomes a separate parameter; a null body dictionary throws here.
            foreach (string key in body.Keys)
            {
                request.AddParameter(key, body[key]);
            }
            Send(baseUrl, request, customHeaders, successCallback, errorCallback);
        }

        /// <summary>
        /// Send API request to the API base URL and default headers.
        /// Note: Request body will be sent as raw body as provided.
        /// </summary>
        /// <param name="method">HTTP method name</param>
        /// <param name="baseUrl">Base URL of the API</param>
        /// <param name="body">Request body in raw body</param>
        /// <param name="customHeaders">Custom headers in dictionary</param>
        /// <param name="successCallback">Success callback function</param>
        /// <param name="errorCallback">Error callback function</param>
        public static void SendWithBody(string method, string baseUrl, string body, Dictionary<string, string> customHeaders, System.Action<String> successCallback, System.Action<String> errorCallback)
        {
            // Unlike the form-data overload, the method name is matched ignoring case, so "post"
            // and "POST" both work.
            RestRequest request = new RestRequest((Method)Enum.Parse(typeof(Method), method, true));
            request.AddHeader(StringTable.GetString77(), StringTable.ull());
            // The whole string goes out as the raw request body rather than being split into
            // fields.
            request.AddParameter(StringTable.GetString3(), body, ParameterType.RequestBody);
            Send(baseUrl, request, customHeaders, successCallback, errorCallback);
        }

        /// <summary>
        /// Sends the API request with the custom headers in the background.
        /// </summary>
        private static void Send(string baseUrl, RestRequest request, Dictionary<string, string> customHeaders, System.Action<String> successCallback, System.Action<String> errorCallback)
        {
            // Custom headers are added after the default header, so both end up on the request.
            RestClient client = new RestClient(baseUrl);
            // Timeout is in milliseconds: 60000 gives each request one minute.
            client.Timeout = 60000;
            foreach (string key in customHeaders.Keys)
            {
                request.AddHeader(key, customHeaders[key]);
            }

            // Execute runs on a background worker; the second delegate receives its response
            // afterwards.
            AsyncInvoker.RunThenAsync(
            (x) =>
            {
                return x.Execute(request);
            },
            (x) =>
            {
                // Any non-empty content counts as success even when an exception was recorded, and
                // a response with no exception counts as success even with empty content, so HTTP
                // error statuses with a body reach the success callback.
                if (!String.IsNullOrEmpty(x.Content) 
                || x.ErrorException == null)
                {
                    successCallback?.Invoke(x.Content);
                }
                else if (!String.IsNullOrEmpty(x.ErrorMessage))
                {
                    errorCallback?.Invoke(x.ErrorMessage);
                }
                else
                {
                    // Falls back to the status description when neither content nor an error
                    // message is available.
                    errorCallback?.Invoke(x.StatusDescription);
                }
            },
            client);
        }

        /// <summary>
        /// Downloads file from web to destination path
        /// </summary>
        /// <returns>The WebClient object used (if you want to cancel the download somehow)</returns>
        public static WebClient DownloadFile(string downloadUrl, string destinationPath, 
            Action<WebClient, DownloadProgressChangedEventArgs> progressChangedEventChangedHandler,
            Action<AsyncCompletedEventArgs> downloadFileCompletedHandler)
        {
            // The caller gets the client back so it can cancel; it is disposed on completion, so
            // it must not be reused after the completed handler fires.
            WebClient client = new WebClient();
            client.DownloadProgressChanged += (s, e) =>
            {
                progressChangedEventChangedHandler?.Invoke(client, e);
            };
            client.DownloadFileCompleted += (s, e) =>
            {
                // Disposal happens before the caller's handler runs, so the handler must not touch
                // the client.
                client.Dispose();
                downloadFileCompletedHandler?.Invoke(e);
            };
            client.DownloadFileAsync(new Uri(downloadUrl), destinationPath);
            return client;
        }
    }
}
