/*
 * Two attached float properties, letter spacing and line height, share one path. A change to
 * either calls AddEffect, which attaches the effect resolved by EFFECT_ID to a view unless it is
 * already there. The values themselves are not checked here, and the effect is never removed.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class TextAttributesEffect : RoutingEffect
    {
        /// <summary>
        /// Both properties default to 0. Assigning 0 again is no change, so no callback runs and
        /// nothing is attached.
        /// </summary>
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.CreateAttached("LetterSpacing",
         typeof(float), typeof(TextAttributesEffect), default(float),
         propertyChanged: OnLetterSpacingChanged);

        public static readonly BindableProperty LineHeightProperty =
        BindableProperty.CreateAttached("LineHeight", typeof(float),
        typeof(TextAttributesEffect), default(float),
        propertyChanged: LineHeightPropertyChanged);

        public const string EFFECT_ID = "BrasaBex.TextAttributesEffect";

        public const string EFFECT_EXPORT_NAME = "TextAttributesEffect";

        public static float GetLineHeight(BindableObject bindable) =>
            (float)bindable.GetValue(LineHeightProperty);

        public static void SetLineHeight(BindableObject bindable, float lineHeight) =>
              bindable.SetValue(LineHeightProperty, lineHeight);

        public static float GetLetterSpacing(BindableObject bindable) =>
          (float)bindable.GetValue(LetterSpacingProperty);

        public static void SetLetterSpacing(BindableObject bindable, float letterSpacing) =>
              bindable.SetValue(LetterSpacingProperty, letterSpacing);

        public TextAttributesEffect() : base(EFFECT_ID)
        {
        }

        static void OnLetterSpacingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AddEffect(bindable);
        }

        static void LineHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            AddEffect(bindable);
        }

        /// <summary>
        /// Setting LetterSpacing to 2 and then LineHeight to 1.5 attaches the effect on the first
        /// call. The second call finds it attached and returns. Bindables that are not a View are
        /// skipped.
        /// </summary>
        static void AddEffect(BindableObject bindable)
        {
            var view = bindable as View;
            var controller = view as IElementController;

            if (view == null || controller == null || controller.EffectIsAttached(EFFECT_ID))
                return;

            view.Effects.Add(Effect.Resolve(EFFECT_ID));
        }
    }
}
