/*
 * Reports one exception together with a user id, and sends errors stored earlier.
 */
using System;
using System.Threading.Tasks;

namespace lorveRix.Core.Services.Interface
{
    public interface IErrorService
    {
       Task TrackStoredErrors();

       Task TrackError(Exception ex, int userId);
    }
}
