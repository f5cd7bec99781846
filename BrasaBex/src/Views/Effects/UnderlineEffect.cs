/*
 * Routing effect with no properties, resolved by the EffectName constant alone.
 */
using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    public class UnderlineEffect : RoutingEffect
    {
        public const string EffectName = "BrasaBex.UnderlineEffect";

        public UnderlineEffect() : base(EffectName)
        {
        }
    }
}
