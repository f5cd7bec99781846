// Stands in for MediaManager's Forms VideoView (the Plugin.MediaManager.Forms package): a plain
// view holding the state of the video it was given. Nothing is decoded or played: a source set
// while AutoPlay is on counts as playing. It has only the members AndroidFullScreenVideoPage sets,
// and the State the host shows.
using MediaManager.Player;
using Xamarin.Forms;

namespace MediaManager.Forms
{
    public class VideoView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(object), typeof(VideoView), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(VideoView), true);

        public static readonly BindableProperty ShowControlsProperty = BindableProperty.Create(
            nameof(ShowControls), typeof(bool), typeof(VideoView), true);

        private static readonly BindablePropertyKey StatePropertyKey = BindableProperty.CreateReadOnly(
            nameof(State), typeof(MediaPlayerState), typeof(VideoView), MediaPlayerState.Stopped);

        public static readonly BindableProperty StateProperty = StatePropertyKey.BindableProperty;

        /// <summary>
        /// The media to show: here the video's URL.
        /// </summary>
        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>
        /// Whether the player's own controls (play/pause, seek bar) are shown.
        /// </summary>
        public bool ShowControls
        {
            get => (bool)GetValue(ShowControlsProperty);
            set => SetValue(ShowControlsProperty, value);
        }

        public MediaPlayerState State => (MediaPlayerState)GetValue(StateProperty);

        /// <summary>
        /// A new source plays at once when AutoPlay is on, else waits stopped; no source stops.
        /// </summary>
        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (VideoView)bindable;
            var state = newValue != null && view.AutoPlay ? MediaPlayerState.Playing : MediaPlayerState.Stopped;
            view.SetValue(StatePropertyKey, state);
        }
    }
}
