/*
 * A button fixed at 80 units high that carries a TipoBotao, Download unless one is given.
 */
using Xamarin.Forms;

namespace Balanca
{
	public class ButtonRelatorioOperation : Button
    {
		public TipoBotao tipoBotao;

		public ButtonRelatorioOperation(TipoBotao _tipoBotao = TipoBotao.Download)
        {
			tipoBotao = _tipoBotao;
			this.HeightRequest = 80;
		}
    }
}
