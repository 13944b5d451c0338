using System;

namespace lorveRix.Core.Models
{
    /// <summary>
    /// What a token reply means for the sign-in; TheException is set when LoginState is Error.
    /// </summary>
    public class LoginResult
    {
        public LoginState LoginState { get; set; }
        public Exception TheException { get; set; }
    }
}
