/*
 * Hosts a WebView2 browser control that shows HTML content, runs scripts and routes messages from
 * the page back to handlers. Work that needs the browser is queued until it is ready. Calls that
 * need only the core go into pendingInit, which runs after initialization succeeds. Calls that
 * need a loaded page go into pendingNavigation, which runs on each NavigationCompleted. Messages
 * from the page arrive as JSON and are handed to named script handlers first, then to the plain
 * message handlers. One browser environment is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
namespace App.Editors
{
/// <summary>
/// The control itself is the viewer, so the same object is returned as the dialog's control.
/// </summary>
internal class WebViewHost:WebView2,Dialogs.ContentViewer {
private Func<String,String> contentTransform=null;
private static CoreWebView2Environment sharedEnvironment=null;
/// <summary>
/// Deferred actions that need a successfully created CoreWebView2; they run once and the list is
/// then emptied.
/// </summary>
private List<Action> pendingInit=new List<Action>();
/// <summary>
/// Deferred actions that need a finished navigation; each NavigationCompleted runs and clears them.
/// </summary>
private List<Action> pendingNavigation=new List<Action>();
private bool initialized=false;
private bool initSucceeded=false;

public async Task InitializeAsync(Action<bool,String> onInitialized)
{
// Receives page heights posted as {js_eval_success:h}. For example, h=100 sets Height to 120,
// while h=5 gives max(30,25)=30. A value that does not parse gives 0 and changes nothing.
GetScriptHandlers()["js_eval_success"]=(Dialogs.ContentViewer viewer,Object value)=>
{
int.TryParse(value.ToString(),out int contentHeight);
if (contentHeight > 0) Height=Math.Max(30,contentHeight+20);
};

void OnInitialized(object sender,CoreWebView2InitializationCompletedEventArgs e)
{
// initialized becomes true on failure too, so IsInitialized and IsReady report only that
// initialization finished, not that it worked.
initialized=true;initSucceeded=e.IsSuccess;
String message=e.InitializationException!=null?e.InitializationException.Message:App.StringTable.GetString3();
if (e.IsSuccess)
{
CoreWebView2.WebMessageReceived+=OnWebMessageReceived;
CoreWebView2.NavigationCompleted+=(object navSender,CoreWebView2NavigationCompletedEventArgs navArgs)=>
{
// navigationComplete is never set back to false here, so after the first navigation, later
// deferred script calls run at once.
navigationComplete=true;
foreach (var navAction in pendingNavigation) navAction?.Invoke();
pendingNavigation.Clear();
};
}
onInitialized?.Invoke(e.IsSuccess,message);
if (e.IsSuccess)
{
// The caller's callback runs before the queued actions, so it can queue more work that is flushed
// in this same pass.
foreach (var initAction in pendingInit) initAction?.Invoke();
pendingInit.Clear();
}
else pendingInit.Clear();
}
CoreWebView2InitializationCompleted+=OnInitialized;
await EnsureEnvironmentAsync(this);
}

private void FlushPendingDelayed()
{
Dialogs.AsyncInvoker.RunDelayedAsync(new Action(FlushPending),1000);
}

public void LoadContent(String content)
{
String text=content;
// A queued call re-enters LoadContent after initialization, so the content transform is applied
// only once, at that later time.
if (CoreWebView2==null||!initSucceeded)
{
pendingInit.Add(()=>LoadContent(text));
return;
}
if (contentTransform!=null) text=contentTransform(text);
NavigateToString(text);
}

public void RequestLoad(String content)
{
LoadContent(content);
}

public bool IsInitialized() { return initialized; }
public bool IsReady() { return initialized; }

public void DeferAction(Action action)
{
pendingInit.Add(action);
}

public async Task RunScriptAsync(String script)
{
// The queued lambda's task is not awaited, so the caller's task completes before the script runs.
if (CoreWebView2!=null&&navigationComplete)
await CoreWebView2.ExecuteScriptAsync(script);
else
pendingNavigation.Add(()=>RunScriptAsync(script));
}

private bool navigationComplete=false;
public bool IsNavigationComplete() { return navigationComplete; }

public static String EscapeScriptText(String text)
{
// Only backslash, double quote, carriage return and newline are escaped, so the output is safe only inside a
// double-quoted JavaScript string; backslashes go first so the later escapes are not doubled.
return text.Replace("\\","\\\\").Replace("\"","\\\"").Replace("\r","\\r").Replace("\n","\\n");
}

// 执行 JS，无需关心结果
public async void InjectHtml(String html,Boolean appendSuffix=false)
{
if (CoreWebView2==null||!navigationComplete)
{
pendingNavigation.Add(()=>InjectHtml(html,appendSuffix));
return;
}
if (contentTransform!=null) html=contentTransform(html);
// The HTML is sent back into the page as a string message, which returns to this host through
// OnWebMessageReceived and DispatchMessage.
String script=$"chrome.webview.postMessage(\"{EscapeScriptText(html)}\")";
// When appendSuffix is set, a statement that clears localStorage.cert is added after the post.
if (appendSuffix) script+="; localStorage.cert='';";
await CoreWebView2.ExecuteScriptAsync(script);
}

public async void DisableContextMenus()
{
if (CoreWebView2!=null&&navigationComplete)
{
CoreWebView2.Settings.AreDefaultContextMenusEnabled=false;
await CoreWebView2.ExecuteScriptAsync("document.addEventListener('contextmenu',function(e){e.preventDefault();});");
}
else
{
// Waits for navigation because the injected contextmenu listener needs a loaded document.
pendingNavigation.Add(()=>DeferredDisableContextMenus());
}
}

public void ResizeOnNavigate(Int32 height=30)
{
var requestedHeight=height;
if (CoreWebView2==null)
{
pendingInit.Add(()=>ResizeOnNavigate(requestedHeight));
return;
}
// Each call adds another NavigationCompleted handler, so repeated calls stack probes on every
// later navigation.
CoreWebView2.NavigationCompleted+=(object sender,CoreWebView2NavigationCompletedEventArgs e)=>
{
if (!e.IsSuccess) return;
ProbeWidthAsync(this,SetHeight,requestedHeight);
};
}

public async void AutoSizeAsync()
{
if (CoreWebView2!=null&&navigationComplete)
{
await ProbeWidthAsync(this,SetHeight,30);
}
}

private void OnWebMessageReceived(object sender,CoreWebView2WebMessageReceivedEventArgs e)
{
try
{
String json=e.WebMessageAsJson;
DispatchMessage(json);
}
catch(Exception)
{
}
}

public static async Task ProbeWidthAsync(WebView2 webView,Action<Int32> onWidth,Int32 defaultWidth=30)
{
// Polls every 500 ms and posts the document's scroll height as {js_eval_success:h} whenever it
// changes. A one-shot report is also sent 500 ms after DOMContentLoaded, which gives a LOG line
// and a height message.
var script="var _shTimer;if(_shTimer)clearInterval(_shTimer);var _shC='';_shTimer=setInterval(function(){var _d=document;var _b=_d.body||_d.documentElement;if(!_b)return;var _h=Math.max(_d.documentElement.scrollHeight,_d.body.scrollHeight);if(_h>0&&_h!==_shC){_shC=_h;window.chrome.webview.postMessage(JSON.stringify({js_eval_success:_h}));}},500);document.addEventListener('DOMContentLoaded',function(){setTimeout(function(){var h=Math.max(document.documentElement.scrollHeight,document.body.scrollHeight);window.chrome.webview.postMessage('LOG:one-shot='+h);window.chrome.webview.postMessage(JSON.stringify({js_eval_success:h}));},500);});";
int width=defaultWidth;
var result=await webView.CoreWebView2.ExecuteScriptAsync(script);
// The result is used only when it is an integer, quotes included: "120" gives max(128,30)=128. Any
// other result keeps defaultWidth.
if (int.TryParse(result.Trim('"'),out int measured)) width=Math.Max(measured+8,width);
onWidth?.Invoke(width);
}

public static async Task EnsureEnvironmentAsync(WebView2 webView)
{
// The first caller creates the environment with the temp folder as its user data folder. Later
// calls reuse it, even for other instances.
if (sharedEnvironment==null) sharedEnvironment=await CoreWebView2Environment.CreateAsync(null,System.IO.Path.GetTempPath(),null);
if (webView!=null) await webView.EnsureCoreWebView2Async(sharedEnvironment);
}

public static bool IsWebView2Available()
{
try
{
// This throws WebView2RuntimeNotFoundException when no runtime is installed; that case is caught
// to mean unavailable.
CoreWebView2Environment.GetAvailableBrowserVersionString();
return true;
}
catch(WebView2RuntimeNotFoundException)
{
return false;
}
}

private static bool TryCreateEnvironment()
{
String runtimePath=FindRuntimePath();
if (string.IsNullOrEmpty(runtimePath)) return false;
try
{
CoreWebView2EnvironmentOptions options=new CoreWebView2EnvironmentOptions("--disable-features=msSmartScreenProtection --no-startup-window");
// Blocks on the async creation; any exception, or a null result, counts as failure.
var awaiter=CoreWebView2Environment.CreateAsync(runtimePath,System.IO.Path.GetTempPath(),options).GetAwaiter();
return awaiter.GetResult()!=null;
}
catch
{
return false;
}
}

private static String FindRuntimePath()
{
// The x86 Program Files folder is checked before the native one, and null means neither holds the
// runtime.
String path=System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),"Microsoft","EdgeWebView","Application","msedgewebview2.exe");
if (System.IO.File.Exists(path)) return path;
path=System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"Microsoft","EdgeWebView","Application","msedgewebview2.exe");
return System.IO.File.Exists(path)?path:null;
}

public Control AsControl() { return this; }
public void ApplyContextMenuPolicy() { DisableContextMenus(); }
public void RefreshAutoSize() { AutoSizeAsync(); }
Control Dialogs.ContentViewer.GetControl() { return AsControl(); }
/// <summary>
/// fitHeight also starts a one-time height probe after the content is injected.
/// </summary>
void Dialogs.ContentViewer.SetContent(String html,Boolean fitHeight) { InjectHtml(html); if (fitHeight) RefreshAutoSize(); }
void Dialogs.ContentViewer.UpdateLayout() { RefreshAutoSize(); }
public void SetContentTransform(Func<String,String> transform) { this.contentTransform=transform; }

public async Task<String> CallScriptAsync(String script,Object[] args)
{
// While waiting for navigation, the call is queued and a string-table value is returned at once,
// not the script result.
if (CoreWebView2==null||!navigationComplete) {pendingNavigation.Add(()=>CallScriptAsync(script,args));return App.StringTable.GetString3();}
if (args==null||args.Length==0)
{
var plainResult=await CoreWebView2.ExecuteScriptAsync(script+";");
return plainResult;
}
var escapedArgs=new List<String>();
// Every argument becomes a quoted, escaped JavaScript string after the transform; a null element
// throws at ToString.
foreach (var arg in args) {String text=arg.ToString();if (contentTransform!=null) text=contentTransform(text);text=EscapeScriptText(text);escapedArgs.Add(text);}
String joined="\""+String.Join("\",\"",escapedArgs)+"\"";
// For example, script "f" with args {1,"a\"b"} builds f("1","a\"b");.
String call=script+"("+joined+");";
var callResult=await CoreWebView2.ExecuteScriptAsync(call);
return callResult;
}

public Dictionary<String,Action<Dialogs.ContentViewer,Object>> GetScriptHandlers() { return scriptHandlers; }
public void SetScriptHandlers(Dictionary<String,Action<Dialogs.ContentViewer,Object>> handlers) { scriptHandlers=handlers; }
private Dictionary<String,Action<Dialogs.ContentViewer,Object>> scriptHandlers=new Dictionary<String,Action<Dialogs.ContentViewer,Object>>();

public void AttachMessageHandler(EventHandler<String> handler) { AddMessageHandler(handler); }

public void AddMessageHandler(EventHandler<String> value)
{
messageReceived=(EventHandler<String>)Delegate.Combine(messageReceived,value);
}
public void RemoveMessageHandler(EventHandler<String> value)
{
messageReceived=(EventHandler<String>)Delegate.Remove(messageReceived,value);
}
private EventHandler<String> messageReceived=null;

public void AddKeyHandler(EventHandler<Keys> value)
{
keyPressed=(EventHandler<Keys>)Delegate.Combine(keyPressed,value);
}
public void RemoveKeyHandler(EventHandler<Keys> value)
{
keyPressed=(EventHandler<Keys>)Delegate.Remove(keyPressed,value);
}
private EventHandler<Keys> keyPressed=null;

public void RegisterScriptHandler(String name,Action<Dialogs.ContentViewer,Object> handler) { GetScriptHandlers()[name]=handler; }

public void DispatchMessage(String message)
{
Boolean handled=false;
// InitializeAsync always registers js_eval_success, so after it runs this check rests only on the
// message being non-empty.
if (GetScriptHandlers().Count>0&&!String.IsNullOrEmpty(message))
{
try
{
// postMessage with a string yields a JSON-quoted string, which is unwrapped here before being
// parsed as an object of handler names to values.
String parsed=message.StartsWith("\"")?JsonConvert.DeserializeObject<String>(message):message;
var values=JsonConvert.DeserializeObject<Dictionary<String,Object>>(parsed);
if (values != null)
{
foreach (var key in values.Keys)
{
if (GetScriptHandlers().ContainsKey(key))
{
// Every key that matches a handler is dispatched, so one message can reach several handlers.
GetScriptHandlers()[key]?.Invoke(this,values[key]);
handled=true;
}
}
}
}
catch
{
// JSON 解析失败则走默认路径
}
}

if (!handled)
{
// Unhandled messages go out in their raw WebMessageAsJson form, still quoted when the page posted
// a string.
messageReceived?.Invoke(this,message);
}
}

public String TransformContent(String content) { return contentTransform!=null?contentTransform(content):content; }

private void FlushPending()
{
// Unlike the flush in InitializeAsync, this invokes each action without a null check.
foreach (var action in pendingInit) { action(); }
pendingInit.Clear();
}

private void DeferredDisableContextMenus()
{
DisableContextMenus();
}

private void SetHeight(Int32 height) { this.Height=height; }
}
}
