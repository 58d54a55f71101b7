// Stand-in for FFImageLoading.Transformations: transformations kept as plain settings on a CachedImage.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public CircleTransformation() { }
        public CircleTransformation(double borderSize, string borderHexColor) { BorderSize = borderSize; BorderHexColor = borderHexColor; }
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }
    }
}
