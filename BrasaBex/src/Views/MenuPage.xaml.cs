/*
 * Code-behind for a XAML page that extends BaseHomePage and only loads its markup.
 */
using BrasaBex.Common;
using BrasaBex.Views.Effects;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    public partial class MenuPage: BaseHomePage
    {
        public MenuPage()
        {
            InitializeComponent();
        }
    }
}
