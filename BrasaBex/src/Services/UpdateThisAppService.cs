/*
 * Shows app-update dialogs on the UI thread and sends the user to the store link. Both public
 * methods queue work on the main thread and return at once. That work starts a fire-and-forget
 * task, which waits on a static semaphore so that only one update dialog is open at a time across
 * instances. The required alert always opens the store after OK. The optional dialog opens it only
 * when the user picks Update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrasaBex.Common;
using BrasaBex.Extensions;
using Prism.Services;

namespace BrasaBex.Services
{
    /// <summary>
    /// This class is designed to englobe logic for updating the app.
    /// </summary>
    public class UpdateThisAppService : IUpdateThisAppService
    {
        private readonly IPageDialogService dialogService;
        /// <summary>
        /// This service supplies AppStoreLink. The Prism device service below marshals work to the
        /// main thread and opens URIs.
        /// </summary>
        private readonly IDeviceService deviceInfoService;
        private readonly Prism.Services.IDeviceService deviceService;
        private static readonly SemaphoreSlim messageSemaphore = new SemaphoreSlim(1);

        public UpdateThisAppService(IPageDialogService dialogService, IDeviceService deviceInfoService, Prism.Services.IDeviceService deviceService)
        {
            this.dialogService = dialogService;
            this.deviceInfoService = deviceInfoService;
            this.deviceService = deviceService;
        }

        public void ShowUpdateAvailableDialog(string message)
        {
            deviceService.BeginInvokeOnMainThread(() =>
            {
                ShowUpdateAvailableDialogTask(message).FireAndForgetSafeAsync();
            });
        }

        public void ShowUpdateRequiredAlert(string message)
        {
            deviceService.BeginInvokeOnMainThread(() =>
            {
                ShowUpdateRequiredAlertTask(message).FireAndForgetSafeAsync();//this message contains information about why we need app update and load it up in UI thread
            });
        }

        private async Task ShowUpdateRequiredAlertTask(string message)
        {
            await messageSemaphore.WaitAsync();

            // There is a single button, so dismissing the alert always leads to the store.
            await dialogService.DisplayAlertAsync(Strings.UpdateAvailable, message, Strings.OK);

            deviceService.OpenUri(deviceInfoService.AppStoreLink);

            messageSemaphore.Release();
        }

        private async Task ShowUpdateAvailableDialogTask(string message)
        {
            await messageSemaphore.WaitAsync();

            // DisplayAlertAsync with accept and cancel buttons returns true only for the accept
            // button, Update.
            if (await dialogService.DisplayAlertAsync(Strings.UpdateAvailable,
                message,
                Strings.Update,
                Strings.NotNow))
            {
                deviceService.OpenUri(deviceInfoService.AppStoreLink);
            }

            messageSemaphore.Release();
        }
    }
}
