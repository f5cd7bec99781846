/*
 * On iOS only, two attached flags decide whether a MarginSafeAreaEffect is attached to an element.
 * Setting either flag to true adds one effect if none is present. Clearing both removes it. On
 * other platforms the change callback returns at once, so the flags change nothing there.
 */
using System.Linq;
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class MarginSafeAreaEffect : RoutingEffect
    {
        public static readonly BindableProperty ApplyToTopProperty =
        BindableProperty.CreateAttached("ApplyToTop", typeof(bool), typeof(MarginSafeAreaEffect), false,
            propertyChanged: OnApplyChanged);

        public static readonly BindableProperty ApplyToBottomProperty =
        BindableProperty.CreateAttached("ApplyToBottom", typeof(bool), typeof(MarginSafeAreaEffect), false,
           propertyChanged: OnApplyChanged);

        public const string EffectName = "BrasaBex.MarginSafeAreaEffect";

        public MarginSafeAreaEffect() : base(EffectName)
        {
        }

        public static bool GetApplyToTop(BindableObject bindable) =>
            (bool)bindable.GetValue(ApplyToTopProperty);

        public static void SetApplyToTop(BindableObject bindable, bool apply) =>
            bindable.SetValue(ApplyToTopProperty, apply);

        public static bool GetApplyToBottom(BindableObject bindable) =>
            (bool)bindable.GetValue(ApplyToBottomProperty);

        public static void SetApplyToBottom(BindableObject bindable, bool apply) =>
            bindable.SetValue(ApplyToBottomProperty, apply);

        static void OnApplyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            var controller = view as IElementController;

            // The platform test sits with the type checks. Off iOS nothing is added or removed,
            // whatever the flags hold.
            if (view == null || controller == null || Device.RuntimePlatform != Device.iOS)
                return;

            // Either flag asks for the effect, which is added only when the view has none yet.
            if (GetApplyToTop(bindable) || GetApplyToBottom(bindable))
            {
                if (view.Effects.Any(e => e is MarginSafeAreaEffect))
                    return;
                var effect = new MarginSafeAreaEffect();
                view.Effects.Add(effect);
                return;
            }

            // Reached only when both flags are false, for example when ApplyToTop goes back to
            // false while ApplyToBottom is still false. Only the first matching effect is removed.
            var marginSafeAreaEffect = view.Effects.FirstOrDefault(e => e is MarginSafeAreaEffect) as MarginSafeAreaEffect;

            if (marginSafeAreaEffect == null)
                return;
            view.Effects.Remove(marginSafeAreaEffect);
        }
    }

}
