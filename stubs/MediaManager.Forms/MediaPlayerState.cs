// Stands in for MediaManager's MediaPlayerState (in the Plugin.MediaManager package, which the
// Forms package depends on): the two states the VideoView stand-in takes.
namespace MediaManager.Player
{
    public enum MediaPlayerState
    {
        Stopped,
        Playing
    }
}
