using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    /// <summary>
    /// An image whose picture is given as text: a web address loads from the network, anything
    /// else names a bundled file.
    /// </summary>
    public class ImageView : Image
    {
        private string imageSource;

        public string ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                Source = value;
            }
        }
    }
}
