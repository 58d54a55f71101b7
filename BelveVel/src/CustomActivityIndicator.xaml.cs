/*
 * Spins the Wrapper element about its Y axis in a looping one-second animation from Start until
 * Stop.
 */
using Xamarin.Forms;

namespace BelveVel
{
    public partial class CustomActivityIndicator : ContentView
    {
        bool _playing;
        Animation _animation;

        public CustomActivityIndicator()
        {
            InitializeComponent();
        }

        public void Start()
        {
            _animation = new Animation(d => Wrapper.RotationY = d, 0, 360, Easing.Linear);
            _playing = true;
            // The repeat callback reads _playing at the end of each turn, so Stop ends the loop
            // after the current turn.
            _animation.Commit(Wrapper, "Loop", length: 1000, repeat: () => _playing);
        }

        public void Stop()
        {
            _playing = false;
            _animation = null;
        }
    }
}
