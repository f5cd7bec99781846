/*
 * Attached CornerRadius property that attaches the effect resolved by EFFECT_ID to a view once the
 * radius becomes positive.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class RoundedCornersEffect : RoutingEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(RoundedCornersEffect), DEFAULT,
                propertyChanged: CornerRadiusPropertyChanged);

        public const string EFFECT_ID = "BrasaBex.RoundedCornerEffect";

        public const string EXPORT_NAME = "RoundedCornerEffect";

        public const double DEFAULT = 0.0;

        public static double GetCornerRadius(BindableObject bindable) =>
            (double)bindable.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject bindable, double cornerRadius) =>
            bindable.SetValue(CornerRadiusProperty, cornerRadius);

        static void CornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A zero or negative radius skips everything. Nothing here removes the effect, so
            // going from 10 back to 0 leaves it attached.
            if (GetCornerRadius(bindable) > 0)
            {
                var view = bindable as View;
                var controller = view as IElementController;

                // EffectIsAttached stops a second copy from being added when the radius changes
                // again, say from 10 to 12. Non-View bindables are skipped.
                if (view == null || controller == null || controller.EffectIsAttached(EFFECT_ID))
                    return;

                view.Effects.Add(Effect.Resolve(EFFECT_ID));
            }
        }

        public RoundedCornersEffect() : base(EFFECT_ID)
        {
        }
    }
}
