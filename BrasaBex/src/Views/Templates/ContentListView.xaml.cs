/*
 * A Xamarin.Forms ListView that loads its XAML markup and retains each row's cell.
 */
namespace BrasaBex.Views.Templates
{
    public partial class ContentListView:Xamarin.Forms.ListView
    {
        /// <summary>
        /// Caching strategy is set through the base constructor because ListView offers no setter.
        /// </summary>
        public ContentListView():base(Xamarin.Forms.ListViewCachingStrategy.RetainElement)
        {
            InitializeComponent();

        }
    }
}
