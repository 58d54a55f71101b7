using Android.Views;

namespace BelveVel.Droid.Views.Camera
{
    /// <summary>
    /// Packs and unpacks Android measure specs: the top two bits hold the mode and the low 30 bits
    /// hold the size.
    /// </summary>
    internal static class MeasureSpecFactory
    {
        public static int GetSize(int measureSpec)
        {
            // Masks off the two mode bits, so 0x40000000 + 500 gives 500.
            int size = measureSpec & 0x3FFFFFFF;
            return size;
        }

        /// <summary>
        /// Combines the specified size and MeasureSpecMode value into a single int value.
        /// This value can be used in measuring and laying out views by a LayoutManager,
        /// </summary>
        /// <param name="size">The size of the View</param>
        /// <param name="mode">The mode of the View</param>
        /// <returns>The combined value</returns>
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            // Adding works only while size fits in 30 bits, because the mode already sits in the
            // top two bits.
            return size + (int)mode;
        }
    }
}
