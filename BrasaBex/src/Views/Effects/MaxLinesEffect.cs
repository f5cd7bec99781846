/*
 * Attached MaxLines property whose change attaches the effect resolved by EffectId to a view, at
 * most once.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class MaxLinesEffect : RoutingEffect
    {
        public static readonly BindableProperty MaxLinesProperty =
        BindableProperty.CreateAttached("MaxLines", typeof(int), typeof(MaxLinesEffect), 1,
            propertyChanged: MaxLinesPropertyChanged);

        public const string EffectId = "BrasaBex.MaxLinesEffect";
        public const string EffectExportName = "MaxLinesEffect";

        public static int GetMaxLines(BindableObject bindable) =>
            (int)bindable.GetValue(MaxLinesProperty);

        public static void SetMaxLines(BindableObject bindable, int maxLines) =>
         bindable.SetValue(MaxLinesProperty, maxLines);

        public MaxLinesEffect() : base(EffectId)
        {
        }

        /// <summary>
        /// Adds the effect on any change and never removes it. A change callback runs only when the
        /// value really changes, so setting MaxLines to its default of 1 attaches nothing.
        /// </summary>
        static void MaxLinesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            var controller = view as IElementController;
            if (bindable == null || controller == null || controller.EffectIsAttached(EffectId))
                return;

            // Effect.Resolve looks the effect up by id instead of constructing this routing class.
            view.Effects.Add(Effect.Resolve(EffectId));
        }
    }
}
