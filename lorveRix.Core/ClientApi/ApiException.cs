/*
 * Carries a caller-chosen label in ApiMessage; the two-argument constructor also places the
 * wrapped exception's full text in Message.
 */
using System;

namespace lorveRix.Core.ClientApi
{
    public class ApiException : Exception
    {
        public string ApiMessage { get; set; }

        public ApiException(string message) : base() {
            ApiMessage = message;
        }

        public ApiException(string message, Exception ex) : base(ex.ToString()) {
            ApiMessage = message;
        }
    }
}
