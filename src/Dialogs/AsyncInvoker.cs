/*
 * Offers small helpers for a WinForms program. RunThenAsync and RunDelayedAsync run work on the
 * thread pool, then call a continuation. InvokeOnUiThread marshals calls onto a form's thread.
 * BrowserJsBridge passes script messages to a callback. WmiHelper reads WMI property values, with
 * class and property names taken from StringTable, and can gather several into a keyed map.
 * CompletableSoundPlayer can report when a sound finishes. ItemLayoutPanel places item controls
 * into left, centre and right groups on one strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Media;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App;
using Lib;

namespace Dialogs
{
	internal class AsyncInvoker
	{
		/// <summary>
		/// Runs work on a thread-pool thread, then runs continuation after the await. When called
		/// from a thread with a synchronization context, such as the WinForms UI thread, the
		/// continuation resumes on that thread. A null work or continuation is skipped.
		/// </summary>
		public static async void RunThenAsync(Action work, Action continuation)
		{
			await Task.Run(() => work?.Invoke());
			continuation?.Invoke();
		}

		/// <summary>
		/// Same as above, with work producing a result that is handed to continuation.
		/// </summary>
		public static async void RunThenAsync<T>(Func<T> work, Action<T> continuation)
		{
			// Unlike the non-generic overload, work is invoked without a null check.
			T result = await Task.Run(() => work());
			continuation?.Invoke(result);
		}

		/// <summary>
		/// Same again, with work taking the given argument.
		/// </summary>
		public static async void RunThenAsync<TArg, TResult>(Func<TArg, TResult> work, Action<TResult> continuation, TArg argument)
		{
			TResult result = await Task.Run(() => work(argument));
			continuation?.Invoke(result);
		}

		/// <summary>
		/// The sleep runs on a thread-pool thread, so the caller is not blocked for delayMs; only
		/// the continuation waits.
		/// </summary>
		public static async void RunDelayedAsync(Action continuation, int delayMs)
		{
			await Task.Run(() => Thread.Sleep(delayMs));
			continuation?.Invoke();
		}

		/// <summary>
		/// Uses the first open form as the marshalling target. Invoke blocks until the action has
		/// run on that form's thread. With no open forms, the action runs on the calling thread.
		/// </summary>
		public static void InvokeOnUiThread(Action action)
		{
			if (Application.OpenForms.Count > 0)
			{
				Form form = Application.OpenForms[0];
				if (form.InvokeRequired)
				{
					form.Invoke(action);
				}
				else
				{
					action();
				}
			}
			else
			{
				action();
			}
		}
	}
}
namespace Lib
{
	/// <summary>
	/// Being COM-visible, this object can be handed to a script host so that script code can call
	/// ReceiveMessage. Each message is passed to the callback given at construction; with a null
	/// callback it is dropped.
	/// </summary>
	[ComVisible(true)]
	public class BrowserJsBridge
	{
		private Action<string> receiveEvent;

		public BrowserJsBridge(Action<string> receiveEvent)
		{
			this.receiveEvent = receiveEvent;
		}

		public void ReceiveMessage(string message)
		{
			Action<string> action = this.receiveEvent;
			if (action != null)
			{
				action(message);
			}
		}
	}
}
namespace Dialogs
{
	public class WmiHelper
	{
		/// <summary>
		/// Returns the first instance's value of propertyName that is non-null and non-blank after
		/// trimming. Instances lacking the property are skipped, as are any that throw while being
		/// read. Blank arguments, a null collection, no match or a failure anywhere return
		/// StringTable.GetString3().
		/// </summary>
		public static string GetWmiValue(string className, string propertyName)
		{
			if (string.IsNullOrWhiteSpace(className) || string.IsNullOrWhiteSpace(propertyName))
			{
				return StringTable.GetString3();
			}
			try
			{
				using(ManagementClass managementClass = new ManagementClass(className))
				{
					using(ManagementObjectCollection managementObjectCollection = managementClass.GetInstances())
					{
						if (managementObjectCollection == null)
						{
							return StringTable.GetString3();
						}
						foreach (ManagementObject item in managementObjectCollection)
						{
							try
							{
								if (item == null)
								{
									continue;
								}
								// Checking Properties first avoids the indexer's exception for a
								// property the class does not define.
								if (!item.Properties.Cast<PropertyData>().Any(property => property.Name == propertyName))
								{
									continue;
								}
								object obj = item[propertyName];
								if (obj == null)
								{
									continue;
								}
								string text = obj.ToString()?.Trim();
								if (!string.IsNullOrEmpty(text))
								{
									return text;
								}
							}
							catch
							{
							}
						}
					}
				}
			}
			catch
			{
			}
			return StringTable.GetString3();
		}

		/// <summary>
		/// Works per instance. It joins the trimmed values of each listed property that the
		/// instance has and that is non-null, inserting separator between pieces. The first
		/// instance whose joined text is non-empty wins. An exception part-way through an instance
		/// keeps the text built so far for that instance.
		/// </summary>
		public static string GetWmiValueFromAny(string className, string[] propertyNames, string separator = "")
		{
			if (string.IsNullOrWhiteSpace(className) || propertyNames == null || propertyNames.Length == 0)
			{
				return StringTable.GetString3();
			}
			try
			{
				using(ManagementClass managementClass = new ManagementClass(className))
				{
					using(ManagementObjectCollection managementObjectCollection = managementClass.GetInstances())
					{
						if (managementObjectCollection == null)
						{
							return StringTable.GetString3();
						}
						foreach (ManagementObject item in managementObjectCollection)
						{
							string text = StringTable.GetString3();
							try
							{
								if (item == null)
								{
									continue;
								}
								string[] array = propertyNames;
								for (int i = 0; i < array.Length; i++)
								{
									string name = array[i];
									if (!string.IsNullOrWhiteSpace(name) && item.Properties.Cast<PropertyData>().Any(property => property.Name == name))
									{
										object obj = item[name];
										if (obj != null)
										{
											// The separator is added only once text holds
											// something, so a skipped or null property adds no
											// separator.
											if (text.Length > 0)
											{
												text += separator;
											}
											text += obj.ToString()?.Trim();
										}
									}
								}
							}
							catch
							{
							}
							if (!string.IsNullOrEmpty(text))
							{
								return text;
							}
						}
					}
				}
			}
			catch
			{
			}
			return StringTable.GetString3();
		}

		/// <summary>
		/// Each of these wrappers opens a new WMI query and enumerates its instances, so repeated
		/// calls are not cached.
		/// </summary>
		public static string GetPrimaryWmiValue()
		{
			return GetWmiValue(StringTable.tjy(), StringTable.tjz());
		}

		public static string GetCombinedWmiValue()
		{
			return GetWmiValueFromAny(StringTable.tka(), new string[2]
			{
				StringTable.tjz(),
				StringTable.tkb()
			}, StringTable.GetString3());
		}

		public static string GetAlternateWmiValue()
		{
			return GetWmiValue(StringTable.tkc(), StringTable.tkd());
		}

		public static string GetCombinedAlternateWmiValue()
		{
			return GetWmiValueFromAny(StringTable.tkc(), new string[2]
			{
				StringTable.tke(),
				StringTable.tkd()
			}, StringTable.GetString3());
		}

		public static string GetWmiValueFromClassF()
		{
			return GetWmiValue(StringTable.tkf(), StringTable.tjz());
		}

		public static string GetWmiValueFromClassG()
		{
			return GetWmiValue(StringTable.tkg(), StringTable.tkh());
		}

		public static string GetWmiValueFromClassH()
		{
			return GetWmiValueFromAny(StringTable.tki(), new string[2]
			{
				StringTable.tkj(),
				StringTable.tkk()
			}, StringTable.tkl());
		}

		public static string GetWmiValueFromClassI()
		{
			return GetWmiValue(StringTable.tkm(), StringTable.tkn());
		}

		public static string GetWmiValueFromClassJ()
		{
			return GetWmiValueFromAny(StringTable.tko(), new string[1] { StringTable.tkp() }, StringTable.GetString3());
		}

		public static string GetWmiValueFromClassK()
		{
			return GetWmiValueFromAny(StringTable.tkq(), new string[1] { StringTable.tkr() }, StringTable.GetString3());
		}

		public static string GetWmiValueFromClassL()
		{
			return GetWmiValueFromAny(StringTable.tks(), new string[1] { StringTable.tkr() }, StringTable.GetString3());
		}

		public static string GetWmiValueFromClassM()
		{
			return GetWmiValueFromAny(StringTable.tkt(), new string[1] { StringTable.tkr() }, StringTable.GetString3());
		}

		public static string GetWmiValueFromClassN()
		{
			return GetWmiValue(StringTable.tkc(), StringTable.tku());
		}

		/// <summary>
		/// When the regex from tkv matches, only the matched part is kept. Otherwise the full
		/// combined value is used. Either way it is upper-cased.
		/// </summary>
		public static string GetUpperCaseIdentifier()
		{
			string text = GetCombinedWmiValue();
			if (string.IsNullOrEmpty(text))
			{
				text = StringTable.GetString3();
			}
			else
			{
				Match match = Regex.Match(text, StringTable.tkv(), RegexOptions.IgnoreCase);
				if (match.Success)
				{
					text = match.Value;
				}
			}
			return text.ToUpper();
		}

		/// <summary>
		/// Values shorter than 21 characters after trimming are returned whole. Longer ones lose
		/// their last 17 characters. For example, length 30 gives the first 13 characters, and
		/// length 21 leaves 4.
		/// </summary>
		public static string GetTrimmedValue()
		{
			string text = GetCombinedAlternateWmiValue();
			if (string.IsNullOrEmpty(text))
			{
				return StringTable.GetString3();
			}
			text = text.Trim();
			if (text.Length < 21)
			{
				return text;
			}
			int length = text.Length;
			return text.Substring(0, length - 17);
		}

		/// <summary>
		/// The prefix test runs on the trimmed, upper-cased value, while the regex runs on the raw
		/// value. A value matching neither prefix, or whose regex fails, is returned unchanged and
		/// untrimmed.
		/// </summary>
		public static string GetParsedValue()
		{
			string text = GetWmiValueFromClassF();
			if (string.IsNullOrEmpty(text))
			{
				return StringTable.GetString3();
			}
			if (text.Trim().ToUpper().StartsWith(StringTable.tkw()))
			{
				Match match = Regex.Match(text, StringTable.tkx(), RegexOptions.IgnoreCase);
				if (match.Success)
				{
					// Group 1 is kept. If it contains the tgs token, it is split with empty pieces
					// dropped, and the second piece is taken. For example, "a" + token + "b" gives
					// "b". With only one piece left, the group is kept as is.
					text = match.Groups[1].Value;
					if (text.Contains(StringTable.tgs()))
					{
						string[] array = text.Split(new string[1] { StringTable.tgs() }, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length > 1)
						{
							text = array[1];
						}
					}
				}
			}
			else if (text.Trim().ToUpper().StartsWith(StringTable.tky()))
			{
				Match match2 = Regex.Match(text, StringTable.tkz(), RegexOptions.IgnoreCase);
				if (match2.Success)
				{
					text = match2.Groups[1].Value;
					if (text.Contains(StringTable.tgs()))
					{
						string[] array2 = text.Split(new string[1] { StringTable.tgs() }, StringSplitOptions.RemoveEmptyEntries);
						if (array2.Length > 1)
						{
							text = array2[1];
						}
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Makes eight indexer assignments, each running its own WMI query. A key repeated among
		/// the StringTable values would keep the later value rather than throw.
		/// </summary>
		public static Dictionary<string, string> GetSystemInfoMap()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary[StringTable.tla()] = GetPrimaryWmiValue();
			dictionary[StringTable.tlb()] = GetCombinedWmiValue();
			dictionary[StringTable.tlc()] = GetCombinedAlternateWmiValue();
			dictionary[StringTable.tld()] = GetWmiValueFromClassF();
			dictionary[StringTable.tle()] = GetWmiValueFromClassJ();
			dictionary[StringTable.tlf()] = GetWmiValueFromClassK();
			dictionary[StringTable.tlg()] = GetWmiValueFromClassL();
			dictionary[StringTable.tlh()] = GetWmiValueFromClassN();
			return dictionary;
		}
	}
}
namespace Dialogs
{
	/// <summary>
	/// Holds WMI class names, property names and short string keys as compile-time constants.
	/// </summary>
	public class WmiNames
	{
		public const string ProcessorClass = "Win32_Processor";
		public const string BaseBoardClass = "Win32_BaseBoard";
		public const string VideoControllerClass = "Win32_VideoController";
		public const string DiskDriveClass = "Win32_DiskDrive";
		public const string BiosClass = "Win32_BIOS";
		public const string UsbControllerClass = "Win32_USBController";
		public const string SoundDeviceClass = "Win32_SoundDevice";
		public const string BatteryClass = "Win32_Battery";
		public const string NetworkAdapterClass = "Win32_NetworkAdapterConfiguration";
		public const string OperatingSystemClass = "Win32_OperatingSystem";
		public const string PhysicalMediaClass = "Win32_PhysicalMedia";
		public const string ComputerSystemProductClass = "Win32_ComputerSystemProduct";
		public const string ProcessorIdProperty = "ProcessorId";
		public const string NameProperty = "Name";
		public const string ManufacturerProperty = "Manufacturer";
		public const string MaxClockSpeedProperty = "MaxClockSpeed";
		public const string SmbiosBiosVersionProperty = "SMBIOSBIOSVersion";
		public const string IdentificationCodeProperty = "IdentificationCode";
		public const string SerialNumberProperty = "SerialNumber";
		public const string ModelProperty = "Model";
		public const string DriverVersionProperty = "DriverVersion";
		public const string SignatureProperty = "Signature";
		public const string TotalHeadsProperty = "TotalHeads";
		public const string DeviceIdProperty = "DeviceID";
		public const string PnpDeviceIdProperty = "PNPDeviceID";
		public const string AddressWidthProperty = "AddressWidth";
		public const string InterfaceTypeProperty = "InterfaceType";
		public const string MacAddressProperty = "MacAddress";
		public const string CaptionProperty = "Caption";
		public const string OsArchitectureProperty = "OSArchitecture";
		public const string UuidProperty = "UUID";
		public const string BiosKey = "bios";
		public const string CpuKey = "cpu";
		public const string HardDiskKey = "hd";
		public const string VideoKey = "vc";
		public const string MotherboardKey = "mb";
		public const string SoundKey = "sound";
		public const string BatteryKey = "battery";
		public const string UsbKey = "usb";
		public const string ExtraKey = "aw";
		public const string IdeInterfaceType = "IDE";
		public const string ScsiInterfaceType = "SCSI";
	}
}
namespace Dialogs
{
	/// <summary>
	/// Adds a one-shot Completed callback to SoundPlayer.
	/// </summary>
	internal class CompletableSoundPlayer : SoundPlayer
	{
		public Action<CompletableSoundPlayer> Completed { get; set; }

		public void ClearCompleted()
		{
			Completed = null;
		}

		/// <summary>
		/// Clearing before Stop means that a continuation still pending for the stopped sound finds
		/// no handler to call.
		/// </summary>
		public void StopAndClear()
		{
			ClearCompleted();
			Stop();
		}

		/// <summary>
		/// With no Completed set, the base Play is used and no notification follows. Otherwise
		/// PlaySync blocks a thread-pool thread until the sound ends, and RaiseCompleted then runs
		/// as the continuation.
		/// </summary>
		public void PlayAsync()
		{
			if (Completed == null)
			{
				Play();
			}
			else
			{
				AsyncInvoker.RunThenAsync(PlayToEnd, RaiseCompleted);
			}
		}

		private void PlayToEnd()
		{
			PlaySync();
		}

		/// <summary>
		/// Completed is cleared before it is invoked, so each handler fires at most once per play
		/// and may set a new handler for the next play.
		/// </summary>
		private void RaiseCompleted()
		{
			Action<CompletableSoundPlayer> action = Completed;
			Completed = null;
			action?.Invoke(this);
		}
	}
}
namespace Dialogs
{
	/// <summary>
	/// Item controls go into one of three auto-sized FlowLayoutPanels by alignment. Those panels
	/// are positioned on a root panel of fixed height. RefreshItems rebuilds the panels from the
	/// items list, and ArrangeSections positions them again whenever the root or a section resizes.
	/// </summary>
	internal class ItemLayoutPanel
	{
		private int spacing = 8;

		private int itemHeight = 36;

		private Control rightPanel;

		private Control leftPanel;

		private Control centerPanel;

		private Control rootPanel;

		private Color backgroundColor = Color.Aqua;

		private List<ItemBase> items = new List<ItemBase>();

		/// <summary>
		/// Setting this changes the gaps around each item, the height of the strip and the right
		/// padding of the centre and right sections.
		/// </summary>
		public int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
				ApplyMetrics();
			}
		}

		public int ItemHeight
		{
			get
			{
				return itemHeight;
			}
			set
			{
				itemHeight = value;
				ApplyMetrics();
			}
		}

		/// <summary>
		/// The strip holds one item row plus a gap above and below it. With the defaults, 36 + 8 ×
		/// 2 = 52.
		/// </summary>
		public int ComputeHeight()
		{
			return ItemHeight + Spacing * 2;
		}

		public Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				rootPanel.BackColor = value;
			}
		}

		/// <summary>
		/// Fields are assigned before the panels exist, and ComputeHeight reads the assigned
		/// values. The constructor sets the fields directly rather than through the setters,
		/// because ApplyMetrics needs the panels.
		/// </summary>
		public ItemLayoutPanel(Color backColor, int itemHeight = 36, int spacing = 8)
		{
			backgroundColor = backColor;
			this.itemHeight = itemHeight;
			this.spacing = spacing;
			rootPanel = new Panel
			{
				Width = 100,
				Height = ComputeHeight(),
				Padding = new Padding(0),
				Margin = new Padding(0),
				BackColor = backColor
			};
			rootPanel.Resize += OnRootResize;
			leftPanel = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.LeftToRight,
				Padding = new Padding(0),
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Margin = new Padding(0),
				Left = 0,
				Top = 0
			};
			centerPanel = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.LeftToRight,
				Padding = new Padding(0, 0, Spacing, 0),
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Margin = new Padding(0),
				Top = 0
			};
			rightPanel = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.LeftToRight,
				Padding = new Padding(0, 0, Spacing, 0),
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Margin = new Padding(0),
				Top = 0
			};
			centerPanel.Resize += OnCenterPanelResize;
			rightPanel.Resize += OnRightPanelResize;
		}

		/// <summary>
		/// The null check covers calls made before construction has built the panels.
		/// </summary>
		private void ApplyMetrics()
		{
			if (rootPanel != null)
			{
				rootPanel.Height = ComputeHeight();
				centerPanel.Padding = new Padding(0, 0, Spacing, 0);
				rightPanel.Padding = new Padding(0, 0, Spacing, 0);
			}
		}

		private void OnRightPanelResize(object sender, EventArgs e)
		{
			ArrangeSections();
		}

		private void OnCenterPanelResize(object sender, EventArgs e)
		{
			ArrangeSections();
		}

		private void OnRootResize(object sender, EventArgs e)
		{
			ArrangeSections();
		}

		public Control GetRootControl()
		{
			return rootPanel;
		}

		/// <summary>
		/// Sets the item's Layout back-reference to this panel, then rebuilds all sections.
		/// </summary>
		public void AddItem(ItemBase item)
		{
			item.Layout = this;
			items.Add(item);
			RefreshItems();
		}

		public void InsertItem(int index, ItemBase item)
		{
			items.Insert(index, item);
			RefreshItems();
		}

		public void ClearItems()
		{
			items.Clear();
			RefreshItems();
		}

		public void RemoveItemAt(int index)
		{
			items.RemoveAt(index);
		}

		public void RemoveItem(ItemBase item)
		{
			items.Remove(item);
		}

		/// <summary>
		/// Every section is emptied and refilled in list order, so items end up in their section in
		/// the same order as in the items list. Each control gets Spacing on its left, top and
		/// bottom. The section's right padding supplies the gap after its last item.
		/// </summary>
		public void RefreshItems()
		{
			leftPanel.Controls.Clear();
			centerPanel.Controls.Clear();
			rightPanel.Controls.Clear();
			rootPanel.BackColor = backgroundColor;
			foreach (ItemBase item in items)
			{
				Control control = item.GetHostControl();
				control.Margin = new Padding(Spacing, Spacing, 0, Spacing);
				if (item.GetAlignment() == ItemAlignment.Left)
				{
					leftPanel.Controls.Add(control);
				}
				else if (item.GetAlignment() == ItemAlignment.Center)
				{
					centerPanel.Controls.Add(control);
				}
				else
				{
					rightPanel.Controls.Add(control);
				}
			}
			ArrangeSections();
		}

		/// <summary>
		/// The left section stays at x = 0. The centre section is centred: a root 400 wide and a
		/// centre 120 wide give a left edge of 140. The right section sits flush right: with a
		/// width of 90 its left edge is 310. A section joins the root only while it has controls
		/// and is detached when it is empty.
		/// </summary>
		public void ArrangeSections()
		{
			// Mono does not grow an auto-sized section as items join it (it keeps the size of its
			// first item and wraps the rest out of sight), so each section takes the size that holds them.
			leftPanel.Size = leftPanel.PreferredSize;
			centerPanel.Size = centerPanel.PreferredSize;
			rightPanel.Size = rightPanel.PreferredSize;
			int width = rootPanel.Width;
			if (leftPanel.Controls.Count > 0)
			{
				if (leftPanel.Parent == null)
				{
					rootPanel.Controls.Add(leftPanel);
				}
			}
			else if (leftPanel.Parent != null)
			{
				leftPanel.Parent = null;
			}
			if (centerPanel.Controls.Count > 0)
			{
				// Integer division rounds down, so an odd leftover width puts the extra pixel on
				// the right.
				centerPanel.Left = (width - centerPanel.ClientRectangle.Width) / 2;
				if (centerPanel.Parent == null)
				{
					rootPanel.Controls.Add(centerPanel);
				}
			}
			else if (centerPanel.Parent != null)
			{
				centerPanel.Parent = null;
			}
			if (rightPanel.Controls.Count > 0)
			{
				rightPanel.Left = width - rightPanel.ClientRectangle.Width;
				if (rightPanel.Parent == null)
				{
					rootPanel.Controls.Add(rightPanel);
				}
			}
			else if (rightPanel.Parent != null)
			{
				rightPanel.Parent = null;
			}
		}
	}
}
