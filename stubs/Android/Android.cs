// Stand-in for the Android host (Mono.Android): it is not Android. It holds only the Android and
// Java types and members that 002_BalancaDroid calls, each doing the plain real thing on this
// machine, inside the device folder that the phone (Phone.cs) is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Java.IO
{
	public class File
	{
		readonly string path;

		public File(string path) { this.path = path; }

		public string AbsolutePath => Path.GetFullPath(path);

		public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);

		public bool Mkdirs() { if (Exists()) return false; Directory.CreateDirectory(path); return true; }

		// Unix permissions of the device folder already let the app read, write and enter it.
		public bool SetExecutable(bool executable) => Exists();
		public bool SetReadable(bool readable) => Exists();
		public bool SetWritable(bool writable) => Exists();

		public void DeleteOnExit() { AppDomain.CurrentDomain.ProcessExit += (s, e) => System.IO.File.Delete(path); }

		public bool CreateNewFile()
		{
			if (Exists()) return false;
			System.IO.File.Create(path).Dispose();
			return true;
		}
	}
}

namespace Android.Runtime
{
	public interface IJavaObject { }
}

namespace Android.OS
{
	public class Bundle { }

	public static class Environment
	{
		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(Phone.DeviceFolder, "sdcard"));
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		/// <summary>
		/// The screen here is always 1080 by 1920 pixels; Android reports the device's own size.
		/// </summary>
		public int WidthPixels { get; } = 1080;
		public int HeightPixels { get; } = 1920;
	}
}

namespace Android.Content.Res
{
	public class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum PackageInfoFlags { }

	public class PackageInfo
	{
		public string VersionName { get; internal set; }
		public int VersionCode { get; internal set; }
	}

	/// <summary>Answers for the one package installed: the app, from its AndroidManifest.xml.</summary>
	public class PackageManager
	{
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			// An unknown package throws InvalidOperationException here, where Android throws
			// PackageManager.NameNotFoundException. The flags argument is ignored.
			if (packageName != (string)Phone.Manifest.Attribute("package"))
				throw new InvalidOperationException("NameNotFoundException: " + packageName);
			return new PackageInfo {
				VersionName = (string)Phone.Manifest.Attribute(android + "versionName"),
				VersionCode = (int)Phone.Manifest.Attribute(android + "versionCode")
			};
		}
	}
}

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public class DialogClickEventArgs : EventArgs { }

	public class Context
	{
		static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();

		public string PackageName => (string)Phone.Manifest.Attribute("package");

		public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

		public Res.Resources Resources { get; } = new Res.Resources();

		/// <summary>One object a name, kept as XML in the app's shared_prefs folder, as Android does.</summary>
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			lock (preferences)
			{
				if (!preferences.ContainsKey(name))
					preferences[name] = new SharedPreferences(Path.Combine(Phone.DeviceFolder, "data", PackageName, "shared_prefs", name + ".xml"));
				return preferences[name];
			}
		}
	}

	public interface ISharedPreferences : Android.Runtime.IJavaObject
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		void Apply();
	}

	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		readonly Dictionary<string, string> edits = new Dictionary<string, string>();

		public SharedPreferences(string file)
		{
			this.file = file;
			// Only string entries are loaded. Android also keeps int, long, float, boolean and
			// string-set entries in this file.
			if (System.IO.File.Exists(file))
				foreach (XElement value in XElement.Load(file).Elements("string"))
					values[(string)value.Attribute("name")] = value.Value;
		}

		public string GetString(string key, string defValue)
		{
			lock (values)
				return values.TryGetValue(key, out string value) ? value : defValue;
		}

		/// <summary>
		/// Every Edit returns this same object, so pending changes from separate editors are
		/// pooled. Android gives each Edit call its own editor.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;

		public ISharedPreferencesEditor PutString(string key, string value)
		{
			lock (values)
				edits[key] = value;
			return this;
		}

		/// <summary>
		/// Writes the file before returning. Android's Apply updates memory at once and writes to
		/// disk in the background.
		/// </summary>
		public void Apply()
		{
			lock (values)
			{
				foreach (var edit in edits)
					values[edit.Key] = edit.Value;
				edits.Clear();
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))).Save(file);
			}
		}
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Activity : Android.Content.Context
	{
		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

		internal void Create(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
	}

	public class Application
	{
		public static Android.Content.Context Context { get; } = new Android.Content.Context();
	}

	/// <summary>Kept as its title, message, button and showing state; the phone shows the open one.</summary>
	public class ProgressDialog
	{
		public static readonly List<ProgressDialog> Showing = new List<ProgressDialog>();

		public string Title { get; private set; }
		public string Message { get; private set; }
		public string ButtonText { get; private set; }
		public EventHandler<Android.Content.DialogClickEventArgs> ButtonClick { get; private set; }
		public bool Cancelable { get; private set; } = true;

		public ProgressDialog(Android.Content.Context context) { }

		public bool IsShowing { get { lock (Showing) return Showing.Contains(this); } }

		public void SetTitle(string title) { Title = title; }
		public void SetMessage(string message) { Message = message; }
		public void SetCancelable(bool cancelable) { Cancelable = cancelable; }

		public void SetButton(string text, EventHandler<Android.Content.DialogClickEventArgs> handler)
		{
			ButtonText = text;
			ButtonClick = handler;
		}

		public void Show() { lock (Showing) if (!Showing.Contains(this)) Showing.Add(this); }
		public void Hide() { lock (Showing) Showing.Remove(this); }
		public void Dismiss() { Hide(); }

		/// <summary>
		/// The indeterminate flag is ignored.
		/// </summary>
		public static ProgressDialog Show(Android.Content.Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = cancelable };
			dialog.Show();
			return dialog;
		}
	}
}

namespace Android.Media
{
	public static class MediaScannerConnection
	{
		// No media library runs here to learn of new files.
		public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, object callback) { }
	}
}

namespace Android.Views
{
	public class View
	{
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Android.Content.Res.Resources Resources => Android.App.Application.Context.Resources;
	}

	public class ViewGroup : View
	{
		public readonly List<View> Children = new List<View>();

		public virtual void AddView(View child) { Children.Add(child); }

		public virtual void AddView(View child, LayoutParams layoutParams)
		{
			child.LayoutParameters = layoutParams;
			Children.Add(child);
		}

		public class LayoutParams
		{
			public const int MatchParent = -1;
			public int Width { get; set; }
			public int Height { get; set; }

			public LayoutParams(int width, int height) { Width = width; Height = height; }
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : Android.Views.ViewGroup
	{
		public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}
}

namespace Android.Widget
{
	public class Button : Android.Views.View
	{
		public int BackgroundResource { get; private set; }

		public void SetBackgroundResource(int resid) { BackgroundResource = resid; }
	}
}
