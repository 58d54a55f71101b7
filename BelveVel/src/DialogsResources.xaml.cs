/*
 * Code-behind for a XAML-defined ResourceDictionary; constructing it loads the entries declared in
 * its markup.
 */
using Xamarin.Forms;

namespace BelveVel
{
	public partial class DialogsResources : ResourceDictionary
	{
		public DialogsResources ()
		{
			InitializeComponent ();
		}
	}
}
