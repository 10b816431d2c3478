/*
 * Home shell. A side menu of ItemMenu entries, drawn by TemplateMasterDetail, sits beside a detail
 * page that starts as MainBalanca. Choosing an entry builds its target page by reflection, passing
 * the shared ILoginManager, makes it the detail and closes the menu. The back button is always
 * handled here and routed to the first MainBalanca's exit confirmation.
 */
using Balanca.Resx;
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Balanca
{
    public class HomeMaster : MasterDetailPage
    {
        ILoginManager app;
        MainBalanca mainBalanca;

        /// <summary>
        /// Chains to the parameterless constructor first so the title is set.
        /// </summary>
        public HomeMaster(ILoginManager app):this()
        {
            this.app = app;
            SidePage sidePage = new SidePage();
            sidePage.menuItens.ItemSelected += (sender, e) => {
                NavigateTo(e.SelectedItem as ItemMenu);
                ((ListView)sender).SelectedItem = null;                
            };
            mainBalanca = new MainBalanca(app);
            Master = sidePage;
            Detail = mainBalanca;
        }

        public HomeMaster() : base()
        {
            Title = AppResources.appName;
           
        }

        protected override bool OnBackButtonPressed()
        {
           
            // Goes to the MainBalanca created at construction, even after another page has
            // replaced it as detail.
            mainBalanca.confirmaSaida(this, null);

            // true consumes the press; leaving is up to confirmaSaida.
            return true;
        }

        private void NavigateTo(ItemMenu menu)
        {
            if (menu == null)
                return;
            
            // Each selection builds a fresh page, so the previous detail page's state is dropped.
            // TargetType needs a constructor that takes the ILoginManager.
            Page page = (Page)Activator.CreateInstance(menu.TargetType, new object[] { app });
            Detail = page;
            IsPresented = false;
        }
    }


    class SidePage : ContentPage
    {
        public ListView menuItens { get; set; }
        public SidePage():base()
        {
            Icon = "ic_menu_white_36dp";
            Title = AppResources.appName;
            BackgroundColor = Color.FromHex("4f4f4f");

            menuItens = new ListView() { RowHeight  = 100 };
            var menus = new List<ItemMenu>
            {
                new ItemMenu { descricao = AppResources.pos, TargetType = typeof(MainBalanca) , image = "ic_local_shipping_white_48dp" , ativo = true },
                new ItemMenu { descricao = AppResources.config , ativo = true ,image = "ic_settings_applications_white_48dp", TargetType = typeof(Configuracoes) }
            };

            menuItens.SeparatorColor = Color.FromHex("8c8c8c");
            menuItens.ItemsSource = menus;
            menuItens.ItemTemplate = new DataTemplate(typeof(TemplateMasterDetail));

            Content = menuItens;
        }
    }

    class ItemMenu
    {
        public string descricao { get; set; }
        public bool ativo { get; set; }
        public string image { get; set; }
        public Type TargetType { get; set; }
    }

    class TemplateMasterDetail : ViewCell
    {
        Image imagem;
        Label itemName;
        public TemplateMasterDetail()
        {
            imagem = new Image() { HorizontalOptions = LayoutOptions.FillAndExpand };
            itemName = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand , TextColor = Color.White  };
            itemName.SetBinding(Label.TextProperty, "descricao");
            imagem.SetBinding(Image.SourceProperty, "image");
            // A false ativo disables the row, so it cannot be chosen.
            this.SetBinding(Cell.IsEnabledProperty, "ativo");
            View = new StackLayout
            {
                Padding = 10,
                Spacing = 4,
                BackgroundColor = Color.FromHex("4f4f4f"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { imagem, itemName },

            };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if(this.BindingContext is TemplateMasterDetail)
            {
                this.itemName.TextColor = Color.Gray;
            }
        }
    }


}
