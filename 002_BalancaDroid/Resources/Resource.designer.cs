// Written by hand: Xamarin.Android's build, which writes this class from Resources/, does not run
// here. It holds only the ids that the code uses.
namespace Balanca.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int stockReportBlue = 0x7f020001;
			public const int stockReportRed = 0x7f020002;
		}
	}
}
