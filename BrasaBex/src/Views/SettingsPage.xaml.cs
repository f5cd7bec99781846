/*
 * Code-behind that only loads this page's compiled XAML layout when constructed, adding nothing to
 * BasePage.
 */
using BrasaBex.Common;
using BrasaBex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
