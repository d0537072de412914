// Stands in for Lottie's AnimationView (package Com.Airbnb.Xamarin.Forms.Lottie): a view that plays
// a Lottie animation.
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Where <see cref="AnimationView.Animation"/> is read from.
    /// </summary>
    public enum AnimationSource
    {
        /// <summary>
        /// An embedded resource of the app, named relative to the app's assembly name.
        /// </summary>
        EmbeddedResource
    }

    /// <summary>
    /// What the animation does when it reaches its end.
    /// </summary>
    public enum RepeatMode
    {
        /// <summary>
        /// Starts again from the beginning.
        /// </summary>
        Restart,

        /// <summary>
        /// Plays backwards, then forwards again.
        /// </summary>
        Reverse,

        /// <summary>
        /// Plays on without end.
        /// </summary>
        Infinite
    }

    /// <summary>
    /// A view that plays a Lottie animation. Playing draws on the screen, which a device without
    /// a screen lacks, so the view holds what the page sets on it.
    /// </summary>
    public class AnimationView : View
    {
        /// <summary>
        /// The animation: with <see cref="Forms.AnimationSource.EmbeddedResource"/>, a resource name.
        /// </summary>
        public object Animation { get; set; }

        /// <summary>
        /// Where the animation is read from.
        /// </summary>
        public AnimationSource AnimationSource { get; set; }

        /// <summary>
        /// Whether the animation plays as soon as it is loaded.
        /// </summary>
        public bool AutoPlay { get; set; }

        /// <summary>
        /// What happens at the end of the animation.
        /// </summary>
        public RepeatMode RepeatMode { get; set; }

        /// <summary>
        /// Playing speed, 1 being normal.
        /// </summary>
        public float Speed { get; set; } = 1;
    }
}
