/*
 * Five results a login step can report, one success and four failure kinds.
 */
namespace lorveRix.Core.Models
{
    public enum LoginState
    {
        OK,
        InvalidLoginPassword,
        InvalidDevice,
        NoLocalAuthenticationFiles,
        Error
    }
}
