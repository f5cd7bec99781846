using Xamarin.Forms;

namespace BrasaBex.Views.Effects
{
    /// <summary>
    /// Routing stub for the platform font-fitting effect; it has no attached properties.
    /// </summary>
    public class SizeFontToFitEffect : RoutingEffect
    {
        public const string EffectId = "BrasaBex.SizeFontToFitEffect";
        public const string EffectExportName = "SizeFontToFitEffect";

        public SizeFontToFitEffect() : base(EffectId)
        {
        }
    }
}
