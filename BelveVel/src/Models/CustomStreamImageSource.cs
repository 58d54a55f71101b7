/*
 * Stream image source with an extra string Key attached.
 */
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class CustomStreamImageSource : StreamImageSource
    {
        public string Key { get; set; }
    }
}
