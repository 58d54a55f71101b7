/*
 * Contract for platform code that returns a gallery image stream or camera-captured image bytes.
 */
using System.Threading.Tasks;

namespace BelveVel.Service
{
    public interface IPicturePicker
    {
        Task<System.IO.Stream> GetImageStreamAsync();

        Task<byte[]> GetImageByCameraStreamAsync(int arc_type);
    }
}
