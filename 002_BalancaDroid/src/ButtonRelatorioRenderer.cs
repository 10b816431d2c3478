/*
 * Gives each ButtonRelatorioOperation on Android a drawable background chosen by its tipoBotao: a
 * blue stock-report image for Download and a red one for any other value. The background is set
 * only once the native control exists.
 */
using Android.Widget;
using Balanca;
using Balanca.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ButtonRelatorioOperation), typeof(ButtonRelatorioRenderer))]
namespace Balanca.Droid {
	public class ButtonRelatorioRenderer : ButtonRenderer {

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e) {
			base.OnElementChanged(e);

			if (Control == null) {
				return;
			}

			ButtonRelatorioOperation button = (ButtonRelatorioOperation)e.NewElement;
			Control.SetBackgroundResource( (button.tipoBotao == TipoBotao.Download) ? Resource.Drawable.stockReportBlue : Resource.Drawable.stockReportRed );
		}
	}
}
