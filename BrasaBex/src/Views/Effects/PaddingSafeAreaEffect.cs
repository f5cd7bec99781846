/*
 * Attached ApplyToTop and ApplyToBottom flags add a PaddingSafeAreaEffect to an element on iOS
 * when either flag is true and remove it once both are false. Both properties route to one change
 * callback that re-reads each flag, so the order in which they are set does not matter.
 */
using System.Linq;
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class PaddingSafeAreaEffect : RoutingEffect
    {
        public static readonly BindableProperty ApplyToTopProperty = 
        BindableProperty.CreateAttached("ApplyToTop", typeof(bool), typeof(PaddingSafeAreaEffect), false, 
            propertyChanged: OnApplyChanged);

        public static readonly BindableProperty ApplyToBottomProperty =
        BindableProperty.CreateAttached("ApplyToBottom", typeof(bool), typeof(PaddingSafeAreaEffect), false,
            propertyChanged: OnApplyChanged);

        public const string EffectName = "BrasaBex.PaddingSafeAreaEffect";

        public PaddingSafeAreaEffect() : base(EffectName)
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

        /// <summary>
        /// Ignores newValue because it cannot tell which flag changed; the current values of both
        /// decide the outcome.
        /// </summary>
        static void OnApplyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            var controller = view as IElementController;

            // Returns before touching Effects on any platform other than iOS, so the effect is
            // never attached or removed there.
            if (view == null || controller == null || Device.RuntimePlatform != Device.iOS)
                return;

            if (GetApplyToTop(bindable) || GetApplyToBottom(bindable))
            {
                // Setting the second flag while the first is already true hits this check, so only
                // one instance is ever added.
                if (view.Effects.Any(e => e is PaddingSafeAreaEffect))
                    return;
                var effect = new PaddingSafeAreaEffect();
                view.Effects.Add(effect);
                return;
            }

            // Reached only when both flags are false; removes the first instance found, and does
            // nothing if none is attached.
            var paddingSafeAreaEffect = view.Effects.FirstOrDefault(e => e is PaddingSafeAreaEffect) as PaddingSafeAreaEffect;

            if (paddingSafeAreaEffect == null)
                return;

            view.Effects.Remove(paddingSafeAreaEffect);
        }
    }

}
