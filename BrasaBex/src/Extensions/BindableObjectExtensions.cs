using System.Linq;
using Xamarin.Forms;

namespace BrasaBex.Extensions
{
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Adds the effect with this id to an element that does not hold it yet.
        /// </summary>
        public static void AddEffectIfNotAttached(this BindableObject bindable, string effectId)
        {
            if (bindable is Element element && !element.Effects.Any(e => e.ResolveId == effectId))
            {
                element.Effects.Add(Effect.Resolve(effectId));
            }
        }
    }
}
