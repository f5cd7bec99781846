namespace BrasaBex.Views
{
    using BrasaBex.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// The full-screen video on Android: MediaManager's VideoView plays the video with its own
    /// controls; the page adds the close button.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AndroidFullScreenVideoPage : ContentPage
    {
        private FullScreenVideoViewModel VM => (FullScreenVideoViewModel) BindingContext;

        public AndroidFullScreenVideoPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back navigation; the close command handles leaving
            // the page.
            VM.CloseVideoCommand?.Execute(null);
            return true;
        }
    }
}
