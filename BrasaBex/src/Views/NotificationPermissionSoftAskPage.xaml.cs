/*
 * On iOS, when this page disappears, it pops the top modal page if the modal stack is not empty.
 * Any failure is logged instead of thrown.
 */
using System;
using System.Linq;
using BrasaBex.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrasaBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPermissionSoftAskPage : ContentPage
    {
        public NotificationPermissionSoftAskPage()
        {
            InitializeComponent();
        }

        protected override async void OnDisappearing()
        {
            // OnDisappearing is async void, so an exception here would reach no caller. The catch
            // keeps a failed pop from escaping.
            try
            {
                base.OnDisappearing();

                if (Device.RuntimePlatform == Device.iOS
                    && Navigation.ModalStack.Any())
                {
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
