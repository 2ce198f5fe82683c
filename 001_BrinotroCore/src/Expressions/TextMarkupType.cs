namespace Brinotro.Core.Expressions
{
    /// <summary>
    /// Determines the sub step type
    /// </summary>
    public enum TextMarkupType
    {
        /// <summary>
        /// Undetermined
        /// </summary>
        Undetermined,
        /// <summary>
        /// Plain Text
        /// </summary>
        Text,
        /// <summary>
        /// Field Value from a Sample
        /// </summary>
        Field,
        /// <summary>
        /// Function call
        /// </summary>
        Function
    };
}
