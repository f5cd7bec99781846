// Stands in for Xamarin.CommunityToolkit's MediaSource (the Xamarin.CommunityToolkit package):
// what a MediaElement plays, made from a file name or URL.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [TypeConverter(typeof(MediaSourceConverter))]
    public class MediaSource
    {
        public MediaSource(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The file name or URL of the media.
        /// </summary>
        public string Path { get; }

        public static implicit operator MediaSource(string path) => path == null ? null : new MediaSource(path);

        public override string ToString() => Path;
    }

    /// <summary>
    /// Lets XAML give a MediaSource as a plain string.
    /// </summary>
    public class MediaSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => (MediaSource)value;
    }
}
