/*
 * Wraps a chat service: user messages and history requests go out as HTTP posts with retries,
 * pushed messages arrive through a LiveChatWebSocket, and message attachments can be downloaded
 * into a local media cache. Results reach callers mostly through events. Successful sends and
 * socket messages go to OnSuccessEvent, failures go to OnErrorEvent as text, and connection
 * changes go to OnConnectionChangedEvent. The public request methods return null on any failure
 * other than cancellation. Every HTTP call runs through PostWithRetryAsync, then PostRequestAsync,
 * then ParseResponse. A token owned by Dispose is linked into each operation, and cacheLock keeps
 * the final disposal of the socket and HttpClient from overlapping a cache download.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace ZenteVia.LiveChat
{
    /// <summary>
    /// Sealed owner of one HttpClient and one LiveChatWebSocket. Both are disposed only by the
    /// background shutdown that Dispose starts.
    /// </summary>
    public sealed class LiveChatManager : IDisposable
    {
        private readonly LiveChatConfig config;
        private readonly HttpClient httpClient;
        private readonly LiveChatWebSocket webSocket;
        /// <summary>
        /// Cancelled as the first step of ShutdownAsync, so every linked operation observes
        /// disposal.
        /// </summary>
        private readonly CancellationTokenSource disposeCts;
        /// <summary>
        /// Single-permit lock held for a whole cache pass and by ShutdownAsync while it disposes
        /// the socket and HttpClient.
        /// </summary>
        private readonly SemaphoreSlim cacheLock;
        /// <summary>
        /// Captured once in the constructor; it is linked into each send, fetch, start and cache
        /// call.
        /// </summary>
        private readonly CancellationToken disposeToken;
        /// <summary>
        /// Guards the disposed transition and stoppedTask, so Dispose and AwaitStoppedAsync see a
        /// consistent pair.
        /// </summary>
        private readonly object syncRoot;
        /// <summary>
        /// Stays null until Dispose assigns the shutdown task.
        /// </summary>
        private Task stoppedTask;
        /// <summary>
        /// Volatile because event paths and ThrowIfDisposed read it without taking syncRoot.
        /// </summary>
        private volatile bool disposed;
        public event System.Action<LiveChatMessage> OnSuccessEvent;
        public event System.Action<string> OnErrorEvent;
        public event System.Action<bool> OnConnectionChangedEvent;
        /// <summary>
        /// Reports false after Dispose even while the socket is still shutting down.
        /// </summary>
        public bool IsConnected { get { return !this.disposed && this.webSocket.IsConnected; } }
        public LiveChatManager(LiveChatConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.disposeCts = new CancellationTokenSource();
            this.cacheLock = new SemaphoreSlim(1, 1);
            this.disposeToken = this.disposeCts.Token;
            this.syncRoot = new object();
            // When this 60-second timeout fires, the result is an OperationCanceledException whose
            // token was not cancelled. PostWithRetryAsync turns that into a retryable
            // TimeoutException.
            this.httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            this.webSocket = new LiveChatWebSocket(config);
            // These three subscriptions are removed again in Dispose.
            this.webSocket.OnMessageEvent += this.HandleSocketMessage;
            this.webSocket.OnErrorEvent += this.RaiseError;
            this.webSocket.OnConnectionChangedEvent += this.RaiseConnectionChanged;
        }
        public async Task StartWebSocketAsync(CancellationToken cancellationToken = default)
        {
            this.ThrowIfDisposed();
            // Either the caller's token or Dispose can abort the start.
            CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.disposeToken);
            try
            {
                await this.webSocket.StartAsync(linkedCts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Start failures are reported through OnErrorEvent rather than thrown, and
                // cancellation is ignored quietly.
                this.RaiseError(ex.Message);
            }
            finally
            {
                linkedCts.Dispose();
            }
        }
        public Task StopWebSocketAsync(CancellationToken cancellationToken = default)
        {
            this.ThrowIfDisposed();
            // Unlike the other calls, this uses only the caller's token and is not linked to
            // disposal.
            return this.webSocket.StopAsync(cancellationToken);
        }
        public async Task<LiveChatMessage> SendUserMessageAsync(
            LiveChatMessage message,
            CancellationToken cancellationToken = default)
        {
            this.ThrowIfDisposed();
            try
            {
                // A failed check throws ArgumentException, which the catch below turns into an
                // OnErrorEvent and a null result.
                LiveChatManager.ValidateMessage(message);
                // Round-tripping through JSON gives a separate copy, so setting Role and
                // normalising never change the caller's object.
                LiveChatMessage serverMessage = JsonConvert.DeserializeObject<LiveChatMessage>(
                    JsonConvert.SerializeObject(message));
                serverMessage.Role = ECHATROLE.USER.ToString();
                LiveChatManager.NormalizeMessage(serverMessage);
                JToken token = await this.PostWithRetryAsync(
                    this.config.GetChatApiUri(),
                    JObject.FromObject(serverMessage),
                    cancellationToken).ConfigureAwait(false);
                // Null means PostWithRetryAsync gave up and has already raised the error.
                if (token == null)
                    return null;
                LiveChatMessage saved = token.ToObject<LiveChatMessage>();
                if (saved == null)
                    throw new InvalidOperationException("Server returned an invalid chat message.");
                LiveChatManager.NormalizeMessage(saved);
                // The saved copy returned by the server is both raised and returned.
                this.Raise(this.OnSuccessEvent, saved);
                return saved;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is the one failure passed back to the caller as an exception.
                throw;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex.Message);
                return null;
            }
        }
        public Task<LiveChatMessage> SendMessageAsync(
            LiveChatMessage message,
            CancellationToken cancellationToken = default)
        {
            // Same behaviour as SendUserMessageAsync, under a second name.
            return this.SendUserMessageAsync(message, cancellationToken);
        }
        public async Task<List<LiveChatMessage>> GetMessagesAsync(
            string userId,
            CancellationToken cancellationToken = default)
        {
            this.ThrowIfDisposed();
            try
            {
                if (string.IsNullOrWhiteSpace(userId))
                    throw new ArgumentException("User id is required.");
                // Always asks for the first page: 30 items, no cursor, ascending. It posts to the
                // same chat URI as sending.
                JObject request = new JObject
                {
                    ["id"] = userId,
                    ["limit"] = 30,
                    ["before_cursor"] = JValue.CreateNull(),
                    ["reverse"] = false,
                    ["ascending"] = true,
                    ["role"] = ECHATROLE.USER.ToString()
                };
                JToken response = await this.PostWithRetryAsync(
                    this.config.GetChatApiUri(),
                    request,
                    cancellationToken).ConfigureAwait(false);
                if (response == null)
                    return null;
                // The data object must hold an "items" array, or the whole call fails.
                JArray items = response["items"] as JArray;
                if (items == null)
                    throw new InvalidOperationException("Server returned an invalid message list.");
                List<LiveChatMessage> messages = items.ToObject<List<LiveChatMessage>>();
                foreach (LiveChatMessage item in messages)
                {
                    // A single null entry rejects the entire list.
                    if (item == null)
                        throw new InvalidOperationException("Server returned an invalid chat message.");
                    LiveChatManager.NormalizeMessage(item);
                }
                return messages;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.RaiseError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns the server's data object, or null after raising OnErrorEvent once all permitted
        /// attempts fail. Cancellation by the caller or by Dispose is rethrown instead.
        /// </summary>
        private async Task<JToken> PostWithRetryAsync(Uri url, JObject request, CancellationToken cancellationToken)
        {
            Exception lastException = null;
            CancellationTokenSource attemptCts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                this.disposeToken);
            CancellationToken attemptToken = attemptCts.Token;
            try
            {
                // This counts retries after the first post. With a value of 2, attempts 0, 1 and 2
                // run, so three posts in total.
                int retryLimit = this.config.GetSafeRetryCount();
                for (int attempt = 0; ; attempt++)
                {
                    attemptToken.ThrowIfCancellationRequested();
                    try
                    {
                        return await this.PostRequestAsync(url, request, attemptToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (!attemptToken.IsCancellationRequested)
                    {
                        lastException = new TimeoutException("Server request timed out.");
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (LiveChatManager.RetryableChatException chatException)
                    {
                        lastException = chatException;
                        // A server error marked non-retryable ends the loop at once, without
                        // waiting.
                        if (!chatException.IsRetryable)
                            break;
                    }
                    catch (HttpRequestException httpException)
                    {
                        lastException = httpException;
                    }
                    catch (IOException ioException)
                    {
                        lastException = ioException;
                    }
                    // Success returns from inside the loop, so reaching this point always means
                    // the attempt failed.
                    if (attempt >= retryLimit)
                        break;
                    // The backoff grows 500 ms per attempt up to 3000: 500, 1000, 1500, 2000,
                    // 2500, then 3000. Cancelling during the wait throws
                    // OperationCanceledException.
                    await Task.Delay(Math.Min(3000, 500 * (attempt + 1)), attemptToken).ConfigureAwait(false);
                }
            }
            finally
            {
                attemptCts.Dispose();
            }
            // Reports the last failure's message, or a generic one if none was recorded.
            this.RaiseError(lastException == null ? "Server request failed." : lastException.Message);
            return null;
        }
        /// <summary>
        /// Each post uses a new random 20-character key. The key is sent in the Basic authorization
        /// header. ContentLoader.eag of the key gives the base that is passed with the compact
        /// request JSON to ContentLoader.eaa to build the body, and the same base goes to
        /// ParseResponse.
        /// </summary>
        private async Task<JToken> PostRequestAsync(Uri url, JObject request, CancellationToken cancellationToken)
        {
            string responseKey = LiveChatManager.CreateBaseKey();
            string responseBase = ContentLoader.eag(responseKey);
            string encrypted = ContentLoader.eaa(request.ToString(Formatting.None), responseBase);
            // An empty result is not retryable, because it escapes the retry loop's catch list.
            if (string.IsNullOrWhiteSpace(encrypted))
                throw new InvalidOperationException("Failed to encrypt the chat message.");
            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue(
                    "Basic",
                    responseKey);
                httpRequest.Headers.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("text/plain"));
                httpRequest.Headers.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
                httpRequest.Content = new StringContent(
                    encrypted,
                    Encoding.UTF8,
                    "application/json");
                using (HttpResponseMessage httpResponse = await this.httpClient.SendAsync(
                    httpRequest,
                    cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the status is checked, so error responses can still
                    // supply a message.
                    string raw = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    cancellationToken.ThrowIfCancellationRequested();
                    bool retryable = LiveChatManager.IsRetryableStatus(httpResponse.StatusCode);
                    JObject response;
                    try
                    {
                        // If the body cannot be parsed, the attempt is retryable when the status
                        // is retryable or successful. A 200 with an unreadable body is retried; a
                        // 400 is not.
                        response = LiveChatManager.ParseResponse(raw, responseBase);
                    }
                    catch (Exception exception)
                    {
                        throw new LiveChatManager.RetryableChatException(
                            "HTTP " + ((int)httpResponse.StatusCode).ToString() +
                            ": " + exception.Message,
                            retryable || httpResponse.IsSuccessStatusCode);
                    }
                    // A missing, null or false "success" counts as failure even on HTTP 200.
                    // Retryability then depends on the status alone, so a 200 with success false
                    // is not retried.
                    if (!httpResponse.IsSuccessStatusCode ||
                        response.Value<bool?>("success") != true)
                    {
                        throw new LiveChatManager.RetryableChatException(
                            response.Value<string>("message") ?? "Server request failed.",
                            retryable);
                    }
                    JObject data = response["data"] as JObject;
                    // A missing "data" object, or one that is not an object, is treated as final
                    // and not retried.
                    if (data == null)
                        throw new LiveChatManager.RetryableChatException("Server response does not contain data.", false);
                    return data;
                }
            }
        }
        /// <summary>
        /// Tries the raw text as plain JSON first. Only if that fails does it parse the output of
        /// ContentLoader.eac applied to the text and key. An error from that second parse
        /// propagates.
        /// </summary>
        private static JObject ParseResponse(string raw, string key)
        {
            // The leading and trailing spaces are part of the message text.
            if (string.IsNullOrWhiteSpace(raw))
                throw new JsonException(" Empty response ");
            try
            {
                return JObject.Parse(raw);
            }
            catch (JsonException)
            {
            }
            return JObject.Parse(ContentLoader.eac(raw, key));
        }
        /// <summary>
        /// Requires vendor, channel and user ids, plus content or at least one attachment. Every
        /// listed attachment must be non-null and carry data or a URL.
        /// </summary>
        private static void ValidateMessage(LiveChatMessage message)
        {
            if (message == null)
                throw new ArgumentException("Message is required.");
            if (string.IsNullOrWhiteSpace(message.VendorId))
                throw new ArgumentException("Vendor id is required.");
            if (string.IsNullOrWhiteSpace(message.ChannelId))
                throw new ArgumentException("Channel id is required.");
            if (string.IsNullOrWhiteSpace(message.UserId))
                throw new ArgumentException("User id is required.");
            if (!message.HasContent && !message.HasAttachments)
                throw new ArgumentException("Message content or attachment is required.");
            // A null attachment list is checked as if it were empty.
            foreach (LiveChatAttachment attachment in message.Attachments ?? new List<LiveChatAttachment>())
            {
                if (attachment == null || (!attachment.HasData && !attachment.HasUrl))
                    throw new ArgumentException("Attachment data or URL is required.");
            }
        }
        /// <summary>
        /// Replaces null Attachments, Content and MetaData with empty values, so later code and
        /// event handlers never see those nulls.
        /// </summary>
        private static void NormalizeMessage(LiveChatMessage message)
        {
            if (message.Attachments == null)
                message.Attachments = new List<LiveChatAttachment>();
            if (message.Content == null)
                message.Content = "";
            if (message.MetaData == null)
                message.MetaData = new JObject();
        }
        /// <summary>
        /// Downloads a message's http and https attachments one at a time into MediaCachePath and
        /// points each Url at the cached file name. It returns at once when there are no
        /// attachments or no cache path is set.
        /// </summary>
        public async Task CacheMessageAttachmentsAsync(
            LiveChatMessage message,
            CancellationToken cancellationToken = default)
        {
            this.ThrowIfDisposed();
            if (!message.HasAttachments || string.IsNullOrWhiteSpace(this.config.MediaCachePath))
                return;
            CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                this.disposeToken);
            CancellationToken cacheToken = linkedCts.Token;
            try
            {
                // The wait uses the linked token, so Dispose can release a caller that is still
                // queued for the lock.
                await this.cacheLock.WaitAsync(cacheToken).ConfigureAwait(false);
                try
                {
                    foreach (LiveChatAttachment attachment in message.Attachments)
                    {
                        cacheToken.ThrowIfCancellationRequested();
                        // Relative URLs fail this check, including file names written by an
                        // earlier pass, so attachments that are already cached are skipped.
                        if (attachment == null || !Uri.TryCreate(attachment.Url, UriKind.Absolute, out Uri uri) ||
                            uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                        {
                            continue;
                        }
                        try
                        {
                            await this.DownloadAttachmentAsync(attachment, uri, cacheToken).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception exception)
                        {
                            // One failed attachment is reported and the loop moves on to the next.
                            this.RaiseError("Failed to cache attachment: " + exception.Message);
                        }
                    }
                }
                finally
                {
                    this.cacheLock.Release();
                }
            }
            finally
            {
                linkedCts.Dispose();
            }
        }
        private async Task DownloadAttachmentAsync(LiveChatAttachment attachment, Uri uri, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(this.config.MediaCachePath);
            // The cached name is 20 random characters plus an extension derived from the
            // attachment's content type.
            string fileName = ShuffleClass.RandomString(20) + LiveChatAttachment.GetExtensionFromContentType(attachment.Type);
            string filePath = Path.Combine(this.config.MediaCachePath, fileName);
            // Writing to a temporary ".download" path means a partial file never appears under the
            // final name.
            string tempPath = filePath + ".download";
            try
            {
                // ResponseHeadersRead lets the body stream to disk instead of being buffered
                // first.
                using (HttpResponseMessage response = await this.httpClient.GetAsync(
                    uri,
                    HttpCompletionOption.ResponseHeadersRead,
                    cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (FileStream target = new FileStream(tempPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 8192, true))
                    {
                        await source.CopyToAsync(target, 8192, cancellationToken).ConfigureAwait(false);
                    }
                }
                cancellationToken.ThrowIfCancellationRequested();
                // The size is checked only when a positive size was supplied.
                if (attachment.Size > 0 && new FileInfo(tempPath).Length != attachment.Size)
                    throw new IOException("Attachment size mismatch.");
                if (!string.IsNullOrWhiteSpace(attachment.Sha256))
                {
                    using (FileStream file = File.OpenRead(tempPath))
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        // The digest is rendered as lowercase hex without dashes. The comparison
                        // ignores case, so an uppercase expected value also matches.
                        string hash = BitConverter.ToString(sha256.ComputeHash(file))
                            .Replace("-", "")
                            .ToLowerInvariant();
                        if (!hash.Equals(attachment.Sha256, StringComparison.OrdinalIgnoreCase))
                            throw new IOException("Attachment checksum mismatch.");
                    }
                }
                cancellationToken.ThrowIfCancellationRequested();
                // Move runs only after the size and hash checks pass, and throws if a file with
                // the target name already exists.
                File.Move(tempPath, filePath);
                // Url becomes a name relative to MediaCachePath, not a full path.
                attachment.Url = fileName;
            }
            finally
            {
                // Removes the temporary file after any failure. After a successful Move it no
                // longer exists.
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }
        /// <summary>
        /// Normalises messages pushed by the socket and forwards them to OnSuccessEvent. It drops
        /// them once disposal has begun.
        /// </summary>
        private void HandleSocketMessage(LiveChatMessage message)
        {
            if (this.disposed)
                return;
            try
            {
                LiveChatManager.NormalizeMessage(message);
                this.Raise(this.OnSuccessEvent, message);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                this.RaiseError(ex.Message);
            }
        }
        private void RaiseConnectionChanged(bool connected)
        {
            this.Raise(this.OnConnectionChangedEvent, connected);
        }
        private void RaiseError(string message)
        {
            // A blank message is replaced with "Chat error.", so handlers always get text.
            this.Raise(this.OnErrorEvent, string.IsNullOrWhiteSpace(message) ? "Chat error." : message);
        }
        /// <summary>
        /// Calls each subscriber separately and swallows its exceptions, so one failing handler
        /// cannot stop the others or break the calling operation. Nothing is raised after disposal.
        /// </summary>
        private void Raise<T>(System.Action<T> callback, T value)
        {
            if (this.disposed || callback == null)
                return;
            foreach (System.Action<T> handler in callback.GetInvocationList())
            {
                try
                {
                    handler(value);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// 408, 425, 429 and every status of 500 or above count as retryable. For example, 503 is
        /// retried and 404 is not.
        /// </summary>
        private static bool IsRetryableStatus(HttpStatusCode statusCode)
        {
            int statusCode2 = (int)statusCode;
            switch (statusCode2)
            {
                case 408:
                case 429:
                case 425:
                    return true;
            }
            return statusCode2 >= 500;
        }
        private void ThrowIfDisposed()
        {
            if (this.disposed)
                throw new ObjectDisposedException(nameof(LiveChatManager));
        }
        /// <summary>
        /// Produces the per-request key used by PostRequestAsync.
        /// </summary>
        public static string CreateBaseKey()
        {
            return ShuffleClass.RandomString(20);
        }
        /// <summary>
        /// Runs only once under syncRoot. It sets the flag first so events stop, detaches the
        /// socket handlers, and then starts ShutdownAsync on the thread pool without waiting for
        /// it. Shutdown errors surface only through AwaitStoppedAsync.
        /// </summary>
        public void Dispose()
        {
            lock (this.syncRoot)
            {
                if (this.disposed)
                    return;
                this.disposed = true;
                this.webSocket.OnMessageEvent -= this.HandleSocketMessage;
                this.webSocket.OnErrorEvent -= this.RaiseError;
                this.webSocket.OnConnectionChangedEvent -= this.RaiseConnectionChanged;
                this.stoppedTask = Task.Run(this.ShutdownAsync);
            }
        }
        /// <summary>
        /// Throws if Dispose has not run. Otherwise every call returns the same shutdown task.
        /// </summary>
        public Task AwaitStoppedAsync()
        {
            lock (this.syncRoot)
            {
                if (!this.disposed)
                    throw new InvalidOperationException("LiveChatManager has not been disposed.");
                return this.stoppedTask;
            }
        }
        private async Task ShutdownAsync()
        {
            // Cancelling first stops in-flight posts and downloads, which lets any cache pass
            // release cacheLock.
            this.disposeCts.Cancel();
            ExceptionDispatchInfo stopFailure = null;
            try
            {
                await this.webSocket.StopAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A stop failure is held back so the socket and HttpClient are still disposed.
                stopFailure = ExceptionDispatchInfo.Capture(ex);
            }
            // Waits for a running cache pass to finish before disposing the HttpClient it uses.
            await this.cacheLock.WaitAsync().ConfigureAwait(false);
            try
            {
                this.webSocket.Dispose();
                this.httpClient.Dispose();
            }
            finally
            {
                this.cacheLock.Release();
            }
            // Rethrows the stop failure with its original stack, only after disposal has finished.
            if (stopFailure != null)
                stopFailure.Throw();
        }
        /// <summary>
        /// Carries whether PostWithRetryAsync may try the request again.
        /// </summary>
        private sealed class RetryableChatException : Exception
        {
            public bool IsRetryable { get; private set; }
            public RetryableChatException(string message, bool retryable) : base(message)
            {
                this.IsRetryable = retryable;
            }
        }
    }
}
