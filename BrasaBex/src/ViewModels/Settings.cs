namespace BrasaBex.ViewModels
{
    /// <summary>
    /// Setting keys.
    /// </summary>
    public static class Settings
    {
        public const string TimeToChangeImage = "TimeToChangeImage";
    }
}
