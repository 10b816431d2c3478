// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): it is not that
// platform. It sets up what Xamarin.Forms needs to run on the phone (Phone.cs) and registers and
// creates the app's renderers through Xamarin.Forms.Internals.Registrar, as the real one does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
	}

	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
		}

		class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !Phone.OnUiThread;
			/// <summary>
			/// Always the light theme; Android follows the system's night-mode setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;
			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
			/// <summary>
			/// Every named size is 14 here, while Android gives each NamedSize its own value.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
			public Color GetNamedColor(string name) => Color.Default;
			public string GetHash(string input) => input.GetHashCode().ToString("x");
			public string GetMD5Hash(string input) => GetHash(input);
			/// <summary>
			/// Returns an empty SizeRequest instead of measuring a native view.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
			public void QuitApplication() => System.Environment.Exit(0);

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => Phone.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
			}

			// Nothing that the app shows animates, opens a link, fetches an image or keeps isolated storage.
			public Ticker CreateTicker() => throw new NotSupportedException();
			public void OpenUriAction(Uri uri) => throw new NotSupportedException();
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public interface IVisualElementRenderer : IRegisterable
	{
		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		// Application's constructor has made it Application.Current, which the phone shows.
		protected void LoadApplication(Application application) { }
	}

	public class ButtonRenderer : IVisualElementRenderer
	{
		public Button Element { get; private set; }
		public global::Android.Widget.Button Control { get; private set; }

		public void SetElement(VisualElement element)
		{
			Button oldElement = Element;
			Element = (Button)element;
			Control = Control ?? new global::Android.Widget.Button();
			OnElementChanged(new ElementChangedEventArgs<Button>(oldElement, Element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<Button> e) { }
	}

	/// <summary>A drawer holding the detail, then the master (the side menu), as the real renderer adds them.</summary>
	public class MasterDetailRenderer : global::Android.Support.V4.Widget.DrawerLayout, IVisualElementRenderer
	{
		public VisualElement Element { get; private set; }

		public void SetElement(VisualElement element)
		{
			Element = element;
			const int match = LayoutParams.MatchParent;
			AddView(new global::Android.Views.View { LayoutParameters = new LayoutParams(match, match) });
			AddView(new global::Android.Views.View { LayoutParameters = new LayoutParams(match, match) });
		}
	}
}
