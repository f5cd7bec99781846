/*
 * A Xamarin.Forms page with its navigation bar hidden, exposing a bindable command that it runs
 * each time the page appears.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BrasaBex.Views
{
    public partial class NotificationCenterPage : BaseHomePage
    {
        /// <summary>
        /// Declared as a bindable property so a binding can supply the command.
        /// </summary>
        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(NotificationCenterPage));

        public ICommand RefreshCommand
        {
            get => GetValue(RefreshCommandProperty) as ICommand;
            set => SetValue(RefreshCommandProperty, value);
        }

        public NotificationCenterPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Does nothing while no command is bound, and passes no parameter.
            RefreshCommand?.Execute(null);
        }
    }
}
