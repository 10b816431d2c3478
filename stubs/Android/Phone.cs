// The phone: a stand-in for the Android device, not a device. `mono Phone.exe <app dll> [device
// folder]` loads the app, starts the activity marked MainLauncher = true as Android's launcher
// does, runs one UI thread, and reads commands from standard input. After each command it prints
// the visible page as text. Commands: tap TEXT, type N TEXT, done N, toggle N, menu, back,
// wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Switch = Xamarin.Forms.Switch;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

public static class Phone
{
	public static string DeviceFolder = Path.GetFullPath("device");
	public static XElement Manifest;

	static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
	static readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
	static readonly List<AlertArguments> alerts = new List<AlertArguments>();
	static Assembly appAssembly;
	static Thread uiThread;
	static int pending;
	static VisualElement focused;
	static bool closed;

	public static bool OnUiThread => Thread.CurrentThread == uiThread;

	public static void Post(Action action)
	{
		Interlocked.Increment(ref pending);
		queue.Add(action);
	}

	static int Main(string[] args)
	{
		string app = Path.GetFullPath(args[0]);
		DeviceFolder = Path.GetFullPath(args.Length > 1 ? args[1] : "device");
		Manifest = XElement.Load(Path.Combine(Path.GetDirectoryName(app), "AndroidManifest.xml"));

		// The app's private files are its home folder (SpecialFolder.Personal), which Mono reads
		// once, at start: the phone starts again with HOME there.
		string files = Path.Combine(DeviceFolder, "data", (string)Manifest.Attribute("package"), "files");
		if (System.Environment.GetEnvironmentVariable("HOME") != files)
		{
			Directory.CreateDirectory(files);
			var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
				$"\"{Assembly.GetEntryAssembly().Location}\" \"{app}\" \"{DeviceFolder}\"") { UseShellExecute = false };
			start.EnvironmentVariables["HOME"] = files;
			Process phone = Process.Start(start);
			phone.WaitForExit();
			return phone.ExitCode;
		}

		uiThread = new Thread(Loop) { IsBackground = true };
		uiThread.Start();
		AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine("CRASH " + Describe((Exception)e.ExceptionObject));
		MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, alert) => alerts.Add(alert));

		appAssembly = Assembly.LoadFrom(app);
		Type launcher = appAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
		Post(() => ((Activity)Activator.CreateInstance(launcher)).Create(new Android.OS.Bundle()));
		Show();

		string line;
		while (!closed && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("$ " + line);
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			if (words[0] == "quit")
				break;
			if (words[0] == "wait")
				Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
			else
				Post(() => Command(words[0], words.Length > 1 ? words[1] : ""));
			Show();
		}
		return 0;
	}

	static void Loop()
	{
		SynchronizationContext.SetSynchronizationContext(new UiContext());
		foreach (Action action in queue.GetConsumingEnumerable())
		{
			try
			{
				action();
				Render();
			}
			catch (Exception e) when (!(e is ThreadAbortException))
			{
				Console.WriteLine("CRASH " + Describe(e));
			}
			Interlocked.Decrement(ref pending);
		}
	}

	class UiContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
		public override SynchronizationContext CreateCopy() => this;
	}

	static string Describe(Exception e) => e.GetType().FullName + ": " + e.Message + (e.InnerException == null ? "" : " <- " + Describe(e.InnerException));

	/// <summary>Waits for the UI thread to be idle for half a second (ten seconds at most), then prints the page.</summary>
	static void Show()
	{
		for (int idle = 0, waited = 0; idle < 5 && waited < 100; waited++)
		{
			Thread.Sleep(100);
			idle = pending == 0 ? idle + 1 : 0;
		}
		if (closed)
			return;
		var printed = new ManualResetEventSlim();
		Post(() => { Print(); printed.Set(); });
		printed.Wait();
	}

	static IEnumerable<Page> Pages(Page page)
	{
		if (page == null)
			return Enumerable.Empty<Page>();
		var inner = Enumerable.Empty<Page>();
		if (page is NavigationPage navigation)
			inner = Pages(navigation.CurrentPage);
		else if (page is CarouselPage carousel)
			inner = Pages(carousel.CurrentPage);
		else if (page is FlyoutPage flyout)
			inner = (flyout.IsPresented ? Pages(flyout.Flyout) : inner).Concat(Pages(flyout.Detail));
		return new[] { page }.Concat(inner);
	}

	static IEnumerable<Element> Elements(Element element)
	{
		yield return element;
		if (element is Cell)
			yield break;
		IEnumerable<Element> children = element is ListView list
			? list.TemplatedItems.Cast<Element>()
			: ((IElementController)element).LogicalChildren;
		foreach (Element child in children.Where(c => !(c is Page)).ToList())
			foreach (Element inner in Elements(child))
				yield return inner;
	}

	static List<Element> Visible() => Pages(Application.Current?.MainPage).SelectMany(Elements).ToList();

	/// <summary>What the platform does for each element shown: it is enabled and gets its renderer.</summary>
	static void Render()
	{
		// Renderers are kept in the dictionary for good, so an element that leaves the screen and
		// returns keeps its first renderer. The real platform disposes the renderers of pages that
		// are removed.
		foreach (VisualElement element in Visible().OfType<VisualElement>().Where(e => !renderers.ContainsKey(e)))
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element);
			renderers[element] = renderer;
			renderer?.SetElement(element);
			element.FocusChangeRequested += (s, e) => { focused = element; e.Result = true; };
			element.IsPlatformEnabled = true;
		}
	}

	static void Print()
	{
		Render();
		int entries = 0, switches = 0;
		foreach (Element element in Visible())
		{
			switch (element)
			{
				case Page page:
					if (page is FlyoutPage flyout && renderers[flyout] is MasterDetailRenderer drawer && flyout.IsPresented)
						Console.WriteLine($"[side menu, {drawer.Children[1].LayoutParameters.Width} of {drawer.Resources.DisplayMetrics.WidthPixels} px wide]");
					if (!(page is NavigationPage) && !string.IsNullOrEmpty(page.Title))
						Console.WriteLine($"== {page.Title} ==");
					foreach (ToolbarItem item in page.ToolbarItems)
						Console.WriteLine($"[toolbar] {item.Text}");
					break;
				case Label label when !string.IsNullOrEmpty(label.Text):
					Console.WriteLine(label.Text);
					break;
				case Entry entry:
					Console.WriteLine($"[entry {entries++}] {entry.Placeholder}: {entry.Text}" + (focused == entry ? " (focused)" : ""));
					break;
				case Switch toggle:
					Console.WriteLine($"[switch {switches++}] " + (toggle.IsToggled ? "on" : "off"));
					break;
				case Image image:
					Console.WriteLine($"[image {Source(image.Source)}]");
					break;
				case Button button:
					int background = (renderers[button] as ButtonRenderer)?.Control.BackgroundResource ?? 0;
					Console.WriteLine($"[button] {button.Text}" + (button.IsEnabled ? "" : " (disabled)")
						+ (button.ImageSource == null ? "" : $" [image {Source(button.ImageSource)}]")
						+ (background == 0 ? "" : " background " + Drawable(background)));
					break;
				case Cell cell:
					Console.WriteLine("[item] " + string.Join(" ", ((IElementController)cell).LogicalChildren.SelectMany(Elements).OfType<Label>().Select(l => l.Text)));
					break;
			}
		}
		foreach (var dialog in ProgressDialog.Showing.ToArray())
			Console.WriteLine($"[dialog] {dialog.Title}: {dialog.Message}" + (dialog.ButtonText == null ? "" : $" [{dialog.ButtonText}]"));
		foreach (var alert in alerts)
			Console.WriteLine($"[alert] {alert.Title}: {alert.Message}" + (alert.Accept == null ? "" : $" [{alert.Accept}]") + $" [{alert.Cancel}]");
		Console.WriteLine();
	}

	static string Source(ImageSource source) => source is FileImageSource file ? file.File : source?.ToString();

	static string Drawable(int id) => appAssembly.GetTypes().First(t => t.FullName.EndsWith("Resource+Drawable"))
		.GetFields().First(f => (int)f.GetValue(null) == id).Name;

	static void Command(string command, string argument)
	{
		List<Element> visible = Visible();
		string[] words = argument.Split(new[] { ' ' }, 2);
		switch (command)
		{
			case "tap": Tap(visible, argument); break;
			// type replaces the whole text in one assignment, so TextChanged fires once with the
			// full value. Typing on a device changes the text one character at a time.
			case "type": visible.OfType<Entry>().ElementAt(int.Parse(words[0])).Text = words.Length > 1 ? words[1] : ""; break;
			case "done": visible.OfType<Entry>().ElementAt(int.Parse(words[0])).SendCompleted(); break;
			case "toggle": visible.OfType<Switch>().ElementAt(int.Parse(words[0])).IsToggled ^= true; break;
			case "menu":
				FlyoutPage flyout = visible.OfType<FlyoutPage>().First();
				flyout.IsPresented = !flyout.IsPresented;
				break;
			case "back": Back(); break;
			default: Console.WriteLine("unknown command: " + command); break;
		}
	}

	static bool Is(string text, string wanted) => string.Equals(text?.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase);

	/// <summary>An open alert or dialog takes the touch first, as a modal window does.</summary>
	static void Tap(List<Element> visible, string text)
	{
		if (alerts.Count > 0)
		{
			AlertArguments alert = alerts.Last();
			if (Is(alert.Accept, text) || Is(alert.Cancel, text))
			{
				alerts.Remove(alert);
				alert.SetResult(Is(alert.Accept, text));
			}
			else
				Console.WriteLine("the alert is in the way");
			return;
		}
		ProgressDialog dialog = ProgressDialog.Showing.LastOrDefault();
		if (dialog != null)
		{
			if (Is(dialog.ButtonText, text))
			{
				dialog.Hide();
				dialog.ButtonClick(dialog, new Android.Content.DialogClickEventArgs());
			}
			else
				Console.WriteLine("the dialog is in the way");
			return;
		}
		ToolbarItem item = visible.OfType<Page>().SelectMany(p => p.ToolbarItems).FirstOrDefault(i => Is(i.Text, text));
		Button button = visible.OfType<Button>().FirstOrDefault(b => Is(b.Text, text) && b.IsEnabled);
		ListView list = visible.OfType<ListView>().FirstOrDefault();
		Cell cell = list?.TemplatedItems.FirstOrDefault(c => ((IElementController)c).LogicalChildren.SelectMany(Elements).OfType<Label>().Any(l => Is(l.Text, text)));
		if (item != null)
			((IMenuItemController)item).Activate();
		else if (button != null)
			button.SendClicked();
		else if (cell != null)
			list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
		else
			Console.WriteLine("nothing to tap: " + text);
	}

	/// <summary>Back closes an open alert or cancelable dialog; else the app may take it; else the activity ends.</summary>
	static void Back()
	{
		if (alerts.Count > 0)
		{
			AlertArguments alert = alerts.Last();
			alerts.Remove(alert);
			alert.SetResult(false);
		}
		else if (ProgressDialog.Showing.Count > 0)
		{
			if (ProgressDialog.Showing.Last().Cancelable)
				ProgressDialog.Showing.Last().Hide();
		}
		else if (!Application.Current.MainPage.SendBackButtonPressed())
		{
			Console.WriteLine("(the app has closed)");
			closed = true;
		}
	}
}
