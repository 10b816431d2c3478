/*
 * Builds the first-launch carousel of a welcome page and a Configuracoes page. The carousel keeps
 * the Configuracoes page in a public field, so the welcome page's button can switch the carousel
 * straight to it.
 */
using Balanca.Resx;
using Xamarin.Forms;

namespace Balanca
{
	public class BoasVindasPage : CarouselPage
	{
		/// <summary>
		/// Set only by the ILoginManager constructor; the parameterless one leaves it null.
		/// </summary>
		public Configuracoes configs;
		public BoasVindasPage()
		{
			this.Title = AppResources.configure;
			
		}
		
		/// <summary>
		/// Runs the parameterless constructor first for the title, then adds the welcome page
		/// before the settings page, which fixes their order.
		/// </summary>
		public BoasVindasPage(ILoginManager app):this()
		{
			configs = new Configuracoes(app);
			this.Children.Add(new Welcome(this));
			this.Children.Add(configs);
		}
	}

	class Welcome : ContentPage
	{
		public Welcome(BoasVindasPage carrossel)
		{
			this.Title = AppResources.appName;
			Button send = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = $"{AppResources.configure} >>" , TextColor = Color.White , BackgroundColor = Constantes.azulDestaque };
			send.Clicked += delegate {
				carrossel.CurrentPage = carrossel.configs;
			};

			Content = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 5,
				Padding = 35,
				Children = {
					new StackLayout {
						HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand,
						Children = { new Image { Source = "dratevik"} ,  new Frame { Padding = new Thickness(0, 15) } ,
							new Label {  HorizontalOptions = LayoutOptions.CenterAndExpand , HorizontalTextAlignment = TextAlignment.Center ,
								Text= AppResources.welcome , FontSize = 16 , TextColor = Color.FromHex("888") },
							send}
					}
				}
			};
		}
    }
}
