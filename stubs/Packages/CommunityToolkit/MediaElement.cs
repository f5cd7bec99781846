// Stands in for Xamarin.CommunityToolkit's MediaElement (the Xamarin.CommunityToolkit package): a
// plain view holding a media player's state. Nothing is decoded or played, so the position only
// moves when it is set, the duration stays unknown and the media never ends by itself.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(MediaSource), typeof(MediaElement), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(
            nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty ShowsPlaybackControlsProperty = BindableProperty.Create(
            nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty IsLoopingProperty = BindableProperty.Create(
            nameof(IsLooping), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty VolumeProperty = BindableProperty.Create(
            nameof(Volume), typeof(double), typeof(MediaElement), 1.0, BindingMode.TwoWay);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(TimeSpan), typeof(MediaElement), TimeSpan.Zero, BindingMode.TwoWay);

        private static readonly BindablePropertyKey DurationPropertyKey = BindableProperty.CreateReadOnly(
            nameof(Duration), typeof(TimeSpan?), typeof(MediaElement), null);

        public static readonly BindableProperty DurationProperty = DurationPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey CurrentStatePropertyKey = BindableProperty.CreateReadOnly(
            nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        public static readonly BindableProperty CurrentStateProperty = CurrentStatePropertyKey.BindableProperty;

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public bool IsLooping
        {
            get => (bool)GetValue(IsLoopingProperty);
            set => SetValue(IsLoopingProperty, value);
        }

        public double Volume
        {
            get => (double)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Unknown (null): no media is decoded.
        /// </summary>
        public TimeSpan? Duration => (TimeSpan?)GetValue(DurationProperty);

        public MediaElementState CurrentState => (MediaElementState)GetValue(CurrentStateProperty);

#pragma warning disable CS0067 // Nothing is played, so the media never reaches its end.
        public event EventHandler MediaEnded;
#pragma warning restore CS0067

        /// <summary>
        /// Play, Pause and Stop set CurrentState themselves. Play and Stop do nothing without a
        /// source, and Pause does nothing unless the element is playing. In the toolkit these
        /// methods only raise a request to the platform player, which then reports the new state.
        /// </summary>
        public void Play()
        {
            if (Source != null)
            {
                SetValue(CurrentStatePropertyKey, MediaElementState.Playing);
            }
        }

        public void Pause()
        {
            if (CurrentState == MediaElementState.Playing)
            {
                SetValue(CurrentStatePropertyKey, MediaElementState.Paused);
            }
        }

        public void Stop()
        {
            if (Source != null)
            {
                SetValue(CurrentStatePropertyKey, MediaElementState.Stopped);
                Position = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// A new source is opened at its start and played at once when AutoPlay is on; no source
        /// closes the player.
        /// </summary>
        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (MediaElement)bindable;
            element.Position = TimeSpan.Zero;
            var state = newValue == null
                ? MediaElementState.Closed
                : element.AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
            // The state goes straight to Playing or Stopped here. In the toolkit the platform
            // player reports the state once it has opened the media.
            element.SetValue(CurrentStatePropertyKey, state);
        }
    }
}
