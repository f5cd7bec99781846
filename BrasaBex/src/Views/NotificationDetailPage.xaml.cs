/*
 * Code-behind for a notification detail page that, when the page disappears on iOS, pops any modal
 * page still on the navigation stack and logs errors.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrasaBex.Common;

namespace BrasaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        public NotificationDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because this override is async void, no caller can catch its exceptions, so the catch
        /// below logs them instead.
        /// </summary>
        protected override async void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                if (Device.RuntimePlatform == Device.iOS && Navigation.ModalStack.Any())
                    await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
