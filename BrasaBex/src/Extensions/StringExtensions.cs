namespace BrasaBex.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Ends the text with one more line break.
        /// </summary>
        public static string WithAdditionalLine(this string text)
        {
            return text + "\n";
        }
    }
}
