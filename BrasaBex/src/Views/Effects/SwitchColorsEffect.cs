/*
 * Three attached colors let a view request the effect with id EffectId: background when off,
 * background when on, and thumb. Each change checks all three against DefaultColor and attaches
 * the effect once any of them differs. The effect is never removed here. The constructor is
 * protected and takes the id, so only derived types can create an instance.
 */
using BrasaBex.Extensions;
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class SwitchColorsEffect : RoutingEffect
    {
        public static readonly Color DefaultColor = Color.Transparent;

        public static readonly BindableProperty BackgroundFalseColorProperty =
            BindableProperty.CreateAttached("BackgroundFalseColor", typeof(Color), typeof(SwitchColorsEffect), DefaultColor,
                propertyChanged: OnColorChanged);

        public static readonly BindableProperty BackgroundTrueColorProperty =
        BindableProperty.CreateAttached("BackgroundTrueColor", typeof(Color), typeof(SwitchColorsEffect), DefaultColor,
            propertyChanged: OnColorChanged);

        public static readonly BindableProperty ThumbColorProperty =
        BindableProperty.CreateAttached("ThumbColor", typeof(Color), typeof(SwitchColorsEffect), default(Color),
                propertyChanged: OnColorChanged);


        public const string EffectId = "BrasaBex.SwitchColorsEffect";

        public static Color GetBackgroundFalseColor(BindableObject view)
        {
            return (Color)view.GetValue(BackgroundFalseColorProperty);
        }

        public static void SetBackgroundFalseColor(BindableObject view, Color color)
        {
            view.SetValue(BackgroundFalseColorProperty, color);
        }

        public static Color GetBackgroundTrueColor(BindableObject view)
        {
            return (Color)view.GetValue(BackgroundTrueColorProperty);
        }

        public static void SetBackgroundTrueColor(BindableObject view, Color value)
        {
            view.SetValue(BackgroundTrueColorProperty, value);
        }

        public static Color GetThumbColor(BindableObject view)
        {
            return (Color)view.GetValue(ThumbColorProperty);
        }

        public static void SetThumbColor(BindableObject view, Color value)
        {
            view.SetValue(ThumbColorProperty, value);
        }

        /// <summary>
        /// All three values are read on every change, so a change to one still takes the others
        /// into account. For example, setting only ThumbColor to red attaches the effect even
        /// though both backgrounds stay transparent.
        /// </summary>
        static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (GetBackgroundTrueColor(bindable) != DefaultColor
                || GetBackgroundFalseColor(bindable) != DefaultColor
                || GetThumbColor(bindable) != DefaultColor)
            {
                // Attaching is handed to the AddEffectIfNotAttached extension, which receives only
                // the id.
                bindable.AddEffectIfNotAttached(EffectId);
            }
        }

        protected SwitchColorsEffect(string effectId) : base(effectId)
        {
        }
    }
}
