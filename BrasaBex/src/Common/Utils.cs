/*
 * Chooses the alert text for a failed session call from the app's Strings.
 */
using BrasaBex.Services;

namespace BrasaBex.Common
{
    public static class Utils
    {
        /// <summary>
        /// Alert text for a failed session call.
        /// </summary>
        public static string GetErrorMessage(SessionErrorStatus errorStatus)
        {
            // Only an invalid phone number gets its own text, "Please enter your mobile phone
            // number"; every other status gets the joined connection message.
            return errorStatus == SessionErrorStatus.InvalidPhoneNumber
                ? string.Format(Strings.PleaseEnterYour, Strings.MobilePhoneNumber.ToLower())
                : $"{Strings.ConnectionErrorMessage} {Strings.PleaseTryAgain}.";
        }
    }
}
