/*
 * Each constant's value is its own name, for example Keys.Category is "Category". The page that
 * sends a parameter and the page that reads it must use the same constant for the lookup to match.
 */
namespace BrasaBex.ViewModels
{
    /// <summary>
    /// Navigation parameter names.
    /// </summary>
    public static class Keys
    {
        public const string ContentItem = "ContentItem";
        public const string Category = "Category";
        public const string VideoUrl = "VideoUrl";
    }
}
