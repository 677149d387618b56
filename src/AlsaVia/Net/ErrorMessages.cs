/*
 * Holds shared message texts as constants. The format strings take positional arguments, so
 * OperationFailedFormat given an operation and a reason reads "X failed: Y".
 */
namespace AlsaVia.Net
{
    class ErrorMessages
    {
        public const string ObjectDisposedMessage = "Ews object was disposed.";
        public const string MissingSearchParameterMessage = "At least one search parameter must be specified.";
        public const string LowerBoundMessage = "Lower bound is greater that upper bound.";
        public const string OperationFailedFormat = "{0} failed: {1}";
        public const string ExecutingFormat = "Executing {0} method.";
        public const string SucceededFormat = "{0} succeeded.";

        /// <summary>
        /// Private, so the class is never instantiated.
        /// </summary>
        ErrorMessages()
        {
        }
    }
}
