/*
 * Contract for every portal call, implemented by ClientApiService. All methods are asynchronous.
 * In that implementation, sending and reading failures come back as ApiException. Most calls take
 * a token string, which the implementation sends as wstoken or token. GetUserCourseImageUrl can
 * yield null when the reply lists no file for the course.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace lorveRix.Core.ClientApi
{
    public interface IClientApiService
    {
        Task<bool> IsHostReachable();

        Task<ApiResponseToken> Login(ApiRequestToken requestToken);

        Task<ApiResponseRegister> Register(ApiRequestRegister requestRegister);

        Task<ApiResponseUser> GetUserInfo(string token);

        Task<List<ApiResponseCourse>> GetUserCourses(string token, int userId);

        Task<string> GetUserCourseImageUrl(int order, int courseId, string token);

        Task<ApiResponseLessons> GetUserLessons(int courseId, string token);

        Task SendError(APIRequestError apiRequestError);

        Task<APIResponseSubscriptionActivation> SubscriptionActivation(APIRequestSubscriptionActivation requestSubscriptionActivation);

        Task<APIResponseGetDevices> GetDevices(string token, int userId);

        Task<APIResponseRemoveDevice> RemoveDevice(string token, int userId, int deviceId);

        Task<APIResponseCurrentSemesterDates> GetCurrentSemesterDates(string token);

        Task<APIResponseCheckDownloadLessons> CheckDownloadLesson(string token, int userId, int lessonId);

        Task<APIResponseIncrementDownloadLesson> IncrementDownloadLesson(string token, int userId, int lessonId);
    }
}
