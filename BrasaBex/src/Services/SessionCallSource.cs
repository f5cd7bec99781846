namespace BrasaBex.Services
{
    /// <summary>
    /// Why a session is opened; sent to the server with the session request.
    /// </summary>
    public enum SessionCallSource
    {
        AppStart,
        OpenApp,
        Onboarding,
        Profile,
        OnPushRegistered,
        Chat
    }
}
