/*
 * Extends the navigation page with two bindable properties for the bar title's font family and
 * size, and both constructors force the bar text to white.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrasaBex.Common;

namespace BrasaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBarPage : NavigationPage
    {
        /// <summary>
        /// Defaults to an empty string; this class only stores the value and never reads it itself.
        /// </summary>
        public static readonly BindableProperty TitleFontFamilyProperty
            = BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(NavigationBarPage), string.Empty);

        public string TitleFontFamily
        {
            get => (string)GetValue(TitleFontFamilyProperty);
            set => SetValue(TitleFontFamilyProperty, value);
        }

        /// <summary>
        /// Falls back to 16 when never set or bound.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty = 
            BindableProperty.Create(nameof(TitleFontSize), typeof(int), typeof(NavigationBarPage), 16);

        public int TitleFontSize
        {
            get => (int)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public NavigationBarPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides any bar text color given in the XAML.
            BarTextColor = Color.White;
        }

        /// <summary>
        /// Makes the given page the root of the navigation stack.
        /// </summary>
        public NavigationBarPage(Page page) : base(page)
        {
            InitializeComponent();
            BarTextColor = Color.White;
        }
    }
}
