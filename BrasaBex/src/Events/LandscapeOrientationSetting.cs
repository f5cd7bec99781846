/*
 * Two choices: landscape orientation is either allowed or prevented.
 */
namespace BrasaBex.Events
{
    public enum LandscapeOrientationSetting
    {
        Allow,
        Prevent
    }
}
