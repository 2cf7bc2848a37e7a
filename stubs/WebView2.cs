// Stand-in for the WebView2 control (Microsoft.Web.WebView2.WinForms / .Core), whose runtime is
// Windows-only. It keeps the HTML and scripts it is given and raises the events its callers wait
// for (initialization completed, navigation completed); it runs no script and renders nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2();
                // The event is raised synchronously, before the returned task exists, whereas the
                // real control initializes asynchronously and raises it later.
                CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(true, null));
            }
            return Task.FromResult(0);
        }

        public void NavigateToString(string htmlContent)
        {
            EnsureCoreWebView2Async();
            CoreWebView2.NavigateToString(htmlContent);
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            EnsureCoreWebView2Async();
            return CoreWebView2.ExecuteScriptAsync(script);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2HostResourceAccessKind { Deny, Allow, DenyCors }

    public class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
        public bool AreDefaultScriptDialogsEnabled { get; set; } = true;
        public bool AreDevToolsEnabled { get; set; } = true;
    }

    public class CoreWebView2
    {
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
        public string DocumentHtml { get; private set; }
        public List<string> ExecutedScripts { get; } = new List<string>();
        public Dictionary<string, string> HostFolders { get; } = new Dictionary<string, string>();

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        /// <summary>
        /// This stub never raises WebMessageReceived, unlike the real control, which raises it when
        /// the page posts a message.
        /// </summary>
        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public void NavigateToString(string htmlContent)
        {
            DocumentHtml = htmlContent;
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true));
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            ExecutedScripts.Add(javaScript);
            // Every script yields the string "null" here, whereas the real method returns the
            // script's result serialized as JSON.
            return Task.FromResult("null");
        }

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind)
        {
            // The access kind is ignored in this stub, while the real mapping uses it to allow or
            // deny the page's access to the folder.
            HostFolders[hostName] = folderPath;
        }
    }

    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments = null)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
        }

        public string AdditionalBrowserArguments { get; set; }
    }

    public class CoreWebView2Environment
    {
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }

        public static string GetAvailableBrowserVersionString(string browserExecutableFolder = null)
        {
            return "stand-in";
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public CoreWebView2InitializationCompletedEventArgs(bool isSuccess, Exception initializationException)
        {
            IsSuccess = isSuccess;
            InitializationException = initializationException;
        }

        public bool IsSuccess { get; }
        public Exception InitializationException { get; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        public CoreWebView2WebMessageReceivedEventArgs(string webMessageAsJson)
        {
            WebMessageAsJson = webMessageAsJson;
        }

        public string WebMessageAsJson { get; }
    }

    public class WebView2RuntimeNotFoundException : Exception
    {
    }
}
