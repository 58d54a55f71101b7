/*
 * Carries one image's raw bytes with an int type code and a device token.
 */
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class Photo
    {
        public Photo()
        {
        }

        public int PhotoType { get; set; }
        public string device_token { get; set; }        
        public byte[] Content { get; set; }

    }
}
