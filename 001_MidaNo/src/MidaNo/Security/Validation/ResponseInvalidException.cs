/*
 * Carries every validation error of a response; the errors are joined into the message with commas
 * and also kept as the given sequence.
 */
namespace MidaNo.Security.Validation
{
    using System;
    using System.Collections.Generic;

    public class ResponseInvalidException : Exception
    {
        public IEnumerable<string> ValidationErrors { get; private set; }

        public ResponseInvalidException(IEnumerable<string> errors)
            : base("Response Validation failed: " + string.Join(", ", errors))
        {
            ValidationErrors = errors;
        }
    }
}
