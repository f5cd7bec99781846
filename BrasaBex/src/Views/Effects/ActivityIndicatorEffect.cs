/*
 * Routing effect resolved by its EffectName that carries a BackgroundColor, which stays
 * transparent unless set.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class ActivityIndicatorEffect : RoutingEffect
    {
        public const string EffectName = "BrasaBex.ActivityIndicatorEffect";

        public Color BackgroundColor { get; set; } = Color.Transparent;

        public ActivityIndicatorEffect() : base(EffectName)
        {
        }
    }
}
