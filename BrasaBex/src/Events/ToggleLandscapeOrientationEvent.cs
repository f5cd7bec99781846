/*
 * Prism event whose payload is a LandscapeOrientationSetting value.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class ToggleLandscapeOrientationEvent : PubSubEvent<LandscapeOrientationSetting> { }
}
