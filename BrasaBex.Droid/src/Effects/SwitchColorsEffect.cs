/*
 * Colors a Forms Switch's Android track and thumb from attached properties: one track color for
 * on, another for off, and a thumb color. The two track colors are cached in fields, which
 * property changes refresh before the track is repainted, and the Toggled event repaints the track
 * for the new state. Colors are applied as Multiply color filters on the native drawables.
 * Attaching to anything other than a Forms Switch throws, and detaching unsubscribes from Toggled.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using BrasaBex.Droid.Effects;

[assembly:ExportEffect(typeof(SwitchColorsEffect), nameof(SwitchColorsEffect))]
namespace BrasaBex.Droid.Effects
{
    public class SwitchColorsEffect : PlatformEffect
    {
        public Xamarin.Forms.Switch? FormsSwitch => Element as Xamarin.Forms.Switch;
        public SwitchCompat? NativeSwitch => Control as SwitchCompat;

        /// <summary>
        /// Cached track colors; ApplyBackgroundColor picks one by the switch state, so they must be
        /// set before it runs.
        /// </summary>
        Color backgroundTrueColor;
        Color backgroundFalseColor;

        protected override void OnAttached()
        {
            if(FormsSwitch != null)
            {
                // The caches are filled before any color is applied, so the first track paint uses
                // the current values.
                SetBackgroundTrueColor();
                SetBackgroundFalseColor();
                ApplyThumbColor();
                ApplyBackgroundColor();
                // Paired with the unsubscribe in OnDetached so the handler does not outlive the
                // effect.
                FormsSwitch.Toggled += OnToggled;
            }
            else
            {
                throw new ArgumentException("SwitchColorsEffect can only be applied to views of type Xamarin.Forms.Switch");
            }
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
            
            if(args.PropertyName == BrasaBex.Views.Effects.SwitchColorsEffect.BackgroundTrueColorProperty.PropertyName)
            {
                // The cache is refreshed first; otherwise the repaint would use the old color.
                SetBackgroundTrueColor();
                ApplyBackgroundColor();
            }
            else if (args.PropertyName == BrasaBex.Views.Effects.SwitchColorsEffect.BackgroundFalseColorProperty.PropertyName)
            {
                SetBackgroundFalseColor();
                ApplyBackgroundColor();
            }
            else if (args.PropertyName == BrasaBex.Views.Effects.SwitchColorsEffect.ThumbColorProperty.PropertyName)
            {
                ApplyThumbColor();
            }
        }

        void OnToggled(object sender, ToggledEventArgs e)
        {
            ApplyBackgroundColor();
        }

        void SetBackgroundFalseColor()
        {
            backgroundFalseColor = (Color)Element.GetValue(BrasaBex.Views.Effects.SwitchColorsEffect.BackgroundFalseColorProperty);
        }

        void SetBackgroundTrueColor()
        {
            backgroundTrueColor = (Color)Element.GetValue(BrasaBex.Views.Effects.SwitchColorsEffect.BackgroundTrueColorProperty);
        }
        
        void ApplyThumbColor()
        {
            Color thumbColor = (Color)Element.GetValue(BrasaBex.Views.Effects.SwitchColorsEffect.ThumbColorProperty);
            // Multiply combines the color with the thumb drawable's own colors instead of
            // replacing them.
            NativeSwitch.ThumbDrawable.SetColorFilter(thumbColor.ToAndroid(), PorterDuff.Mode.Multiply);
        }

        void ApplyBackgroundColor()
        {
            // A switch already disposed on the Android side throws here; the repaint is skipped
            // then.
            try
            {
                if (FormsSwitch.IsToggled)
                {
                    NativeSwitch.TrackDrawable.SetColorFilter(backgroundTrueColor.ToAndroid(), PorterDuff.Mode.Multiply);
                }
                else
                {
                    NativeSwitch.TrackDrawable.SetColorFilter(backgroundFalseColor.ToAndroid(), PorterDuff.Mode.Multiply);
                }
            }
            catch(ObjectDisposedException)
            {
                // Do nothing
            }
        }

        protected override void OnDetached()
        {
            if (FormsSwitch != null)
                FormsSwitch.Toggled -= OnToggled;
        }
    }
}
