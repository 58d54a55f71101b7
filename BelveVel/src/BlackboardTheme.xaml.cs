/*
 * Resource dictionary whose entries come from the XAML loaded by InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace BelveVel
{
	public partial class BlackboardTheme : ResourceDictionary
	{
		public BlackboardTheme()
		{
			InitializeComponent();
		}
	}
}
