/*
 * Code-behind that only loads this page's XAML, as a BasePage with the offline banner.
 */
namespace BrasaBex.Views
{
    public partial class ContentListPage : BasePage
    {
        public ContentListPage()
        {
            InitializeComponent();
        }
    }
}
