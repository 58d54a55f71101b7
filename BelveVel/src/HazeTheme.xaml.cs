using Xamarin.Forms;

namespace BelveVel
{
    /// <summary>
    /// HazeTheme resource dictionary.
    /// </summary>
    public partial class HazeTheme : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:BelveVel.HazeTheme" />
        /// class.
        /// </summary>
        public HazeTheme()
        {
            // InitializeComponent loads the XAML entries; without it this dictionary stays empty
            // and lookups of its keys fail.
            this.InitializeComponent();
        }
    }
}
