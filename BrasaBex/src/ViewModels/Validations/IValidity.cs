namespace BrasaBex.ViewModels.Validations
{
    /// <summary>
    /// Interface for things that can be Validated
    /// </summary>
    public interface IValidity
    {
        /// <summary>
        /// Gets a value indicating whether this instance's validation conditions are met.
        /// </summary>
        bool IsValid { get; }
    }
}
