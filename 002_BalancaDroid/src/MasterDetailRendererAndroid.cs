/*
 * Gives every child after the first one added to the HomeMaster drawer layout a width of one third
 * of the screen.
 */
using Android.Content;
using Android.Support.V4.Widget;
using Android.Widget;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Balanca;
using Balanca.DependencyServices;
using Balanca.Droid;

[assembly: ExportRenderer(typeof(HomeMaster), typeof(MasterDetailRendererAndroid))]

namespace Balanca.Droid {
	class MasterDetailRendererAndroid : MasterDetailRenderer {
		/// <summary>
		/// The first child keeps its own layout; each later child gets the screen width divided by
		/// three, so a 1080 px screen gives 360 px.
		/// </summary>
		bool firstDone = false;

		public override void AddView(Android.Views.View child) {
			if (firstDone) {
				var layoutParams = (DrawerLayout.LayoutParams)child.LayoutParameters;
				layoutParams.Width = Resources.DisplayMetrics.WidthPixels / 3;
				base.AddView(child, layoutParams);
			} else {
				firstDone = true;
				base.AddView(child);
			}
		}

	}
}
