/*
 * Attached properties describe a gradient on any element: orientation, colors, bounds and radius.
 * A change to orientation, colors or radius decides whether a GradientEffect sits in the element's
 * Effects. The Colors array is the switch. When it is non-null, one effect is added if none is
 * present. When it is null, the first one found is removed. Bounds has no change callback, so
 * setting it alone never attaches or detaches anything.
 */
using System.Linq;
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class GradientEffect : RoutingEffect
    {
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.CreateAttached("Orientation", typeof(GradientEffectOrientation),
            typeof(GradientEffect), GradientEffectOrientation.Horizontal,
            propertyChanged: GradientEffectPropertyChanged);

        public static readonly BindableProperty ColorsProperty =
           BindableProperty.CreateAttached("Colors", typeof(Color[]),
           typeof(GradientEffect), null, propertyChanged: GradientEffectPropertyChanged);

        public static readonly BindableProperty BoundsProperty =
          BindableProperty.CreateAttached("Bounds", typeof(Rectangle), typeof(GradientEffect), Rectangle.Zero);

        public static readonly BindableProperty RadiusProperty =
        BindableProperty.CreateAttached("Radius", typeof(double), typeof(GradientEffect)
        , 0.0, propertyChanged: GradientEffectPropertyChanged);

        public const string EffectName = "BrasaBex.GradientEffect";

        public GradientEffect() : base(EffectName)
        {
        }

        public static GradientEffectOrientation GetOrientation(BindableObject bindable) =>
         (GradientEffectOrientation)bindable.GetValue(OrientationProperty);

        public static void SetOrientation(BindableObject bindable, GradientEffectOrientation orientation) =>
            bindable.SetValue(OrientationProperty, orientation);



        public static Color[] GetColors(BindableObject bindable) =>
            (Color[])bindable.GetValue(ColorsProperty);

        public static void SetColors(BindableObject bindable, Color[] colors) =>
            bindable.SetValue(ColorsProperty, colors);

        public static Rectangle GetBounds(BindableObject bindable) =>
          (Rectangle)bindable.GetValue(BoundsProperty);

        public static void SetBounds(BindableObject bindable, Rectangle bounds) =>
            bindable.SetValue(BoundsProperty, bounds);

        public static double GetRadius(BindableObject bindable) =>
            (double)bindable.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject bindable, double radius) =>
            bindable.SetValue(RadiusProperty, radius);

        /// <summary>
        /// Runs for Orientation, Colors and Radius changes. Suppose Radius is set to 8 before
        /// Colors. Colors is still null, so the else branch runs and finds nothing to remove.
        /// Assigning Colors afterwards is what attaches the effect.
        /// </summary>
        static void GradientEffectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var newElement = bindable as Element;
            var controller = newElement as IElementController;

            // Only elements that also implement IElementController are handled; any other bindable
            // is ignored.
            if (newElement == null || controller == null)
                return;

            if (GetColors(bindable) != null)
            {
                // Looking for an existing instance first keeps repeated changes, such as
                // Orientation then Radius, from stacking duplicate effects.
                var gradientEffect = newElement.Effects.FirstOrDefault(e => e is GradientEffect) as GradientEffect;

                if (gradientEffect == null)
                {
                    newElement.Effects.Add(new GradientEffect());
                }
            }
            else
            {
                var gradientEffect = newElement.Effects.FirstOrDefault(e => e is GradientEffect) as GradientEffect;

                if (gradientEffect != null)
                {
                    newElement.Effects.Remove(gradientEffect);
                }
            }
        }
    }
}
