/*
 * Code-behind for a Xamarin.Forms page deriving from BaseHomePage; its constructor only builds the
 * layout declared in XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrasaBex.Views.Controls;
using Prism.Ioc;
using Prism.Navigation;
using BrasaBex.Common;
using System.Timers;

namespace BrasaBex.Views
{
    public partial class HomePage : BaseHomePage
    {
        public HomePage()
        {
            // Elements named in the XAML stay null until this call.
            InitializeComponent();
        }
    }
}
