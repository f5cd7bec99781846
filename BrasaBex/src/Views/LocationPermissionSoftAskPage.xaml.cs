/*
 * Code-behind for a Xamarin.Forms page that only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPermissionSoftAskPage : ContentPage {
        public LocationPermissionSoftAskPage() {
            // Builds the XAML-declared elements, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
