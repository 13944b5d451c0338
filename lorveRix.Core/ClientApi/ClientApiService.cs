/*
 * Talks to the learning portal over HTTP and turns its JSON replies into typed response objects
 * with Newtonsoft.Json. Requests leave by three routes. GETs go through GetAsync, both for the
 * server.php functions (whose query GetQueryForServerPhp starts) and for SendError. Form posts go
 * through PostAsync for login and registration. JSON-object posts are written inline for
 * subscription, device, semester and download calls. Every route shares the one HttpClient made in
 * the constructor. Failures while sending or reading are rethrown as ApiException, and only those
 * other than HttpRequestException are also reported through Crashes.TrackError.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using lorveRix.Core.Utils;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace lorveRix.Core.ClientApi
{
    public class ClientApiService : IClientApiService, IDisposable
    {
        #region variable declarations

        private static readonly string _baseUrl = Environment.GetEnvironmentVariable("LORVERIX_PORTAL_URL") ?? "https://www.learning-portal.example";
        private static readonly string _pathTokenPhp = _baseUrl + "/portal/local/ws/token.php";
        private static readonly string _pathRegisterPhp = _baseUrl + "/portal/json/json.php";
        private static readonly string _pathServerPhp = _baseUrl + "/portal/webservice/rest/server.php";
        private static readonly string _pathSubscriptionActivation = _baseUrl + "/portal/ios/index.php";
        private static readonly string _pathGetDevices = _baseUrl + "/portal/json/list_devices.php";
        private static readonly string _pathRemoveDevice = _baseUrl + "/portal/json/remove_devices.php";
        private static readonly string _pathGetCurrentSemester = _baseUrl + "/portal/json/list_semester.php ";
        private static readonly string _pathCheckDownloadLesson = _baseUrl + "/portal/json/download_first.php";
        private static readonly string _pathIncrementDownloadLesson = _baseUrl + "/portal/json/download_second.php";
        private static readonly string _pathSenderror = _baseUrl + "/portal/api/json.php";

        /// <summary>
        /// Created once per instance and shared by every call. After Dispose any call throws
        /// ObjectDisposedException, which lands in the general catch, so it is tracked and rethrown
        /// as ApiException.
        /// </summary>
        HttpClient _httpClient;

        #endregion

        #region constructors and private helper methods

        public ClientApiService()
        {
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Starts the query every server.php call needs. HttpUtility.ParseQueryString returns a
        /// collection whose ToString URL-encodes, so GetAsync can append it as is, e.g.
        /// wstoken=abc&amp;wsfunction=core_webservice_get_site_info&amp;moodlewsrestformat=json.
        /// Callers add their own keys after these three.
        /// </summary>
        private NameValueCollection GetQueryForServerPhp(string functionName, string token)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("wstoken", token);
            query.Add("wsfunction", functionName);
            query.Add("moodlewsrestformat", "json");
            return query;
        }

        /// <summary>
        /// GetStringAsync throws HttpRequestException on a non-success status code as well as on
        /// network failures, so both reach the first catch and are wrapped without tracking. An
        /// HttpClient timeout arrives as TaskCanceledException and, like any other error, is
        /// tracked and wrapped by the second catch.
        /// </summary>
        private async Task<string> GetAsync(string baseUrl, NameValueCollection query)
        {
            try//! try catch needed to avoid app crash if an exception occured
            {
                return await _httpClient.GetStringAsync(baseUrl + "?" + query.ToString());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        /// <summary>
        /// Sends the pairs as an application/x-www-form-urlencoded body. The status code is not
        /// checked here, so the body of an error response is returned like any other and left to
        /// the caller's deserializer.
        /// </summary>
        private async Task<string> PostAsync(string baseUrl, List<KeyValuePair<string, string>> body)
        {
            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new FormUrlEncodedContent(body);
                var response = await _httpClient.PostAsync(baseUrl, content);
                return await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }
        #endregion

        #region APIs

        /// <summary>
        /// Probes the portal host on port 80 through Plugin.Connectivity, giving up after 5000 ms.
        /// No endpoint is requested, so true does not show that the service itself answers.
        /// </summary>
        public async Task<bool> IsHostReachable()
        {
            return await CrossConnectivity.Current.IsRemoteReachable(_baseUrl, port: 80, msTimeout: 5000);
        }

        /// <summary>
        /// The nine fields are gathered in a NameValueCollection only to be turned into form pairs
        /// below. Each key is added once, so query[key] yields a single value rather than a
        /// comma-joined list.
        /// </summary>
        public async Task<ApiResponseToken> Login(ApiRequestToken requestToken)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("username", requestToken.username);
            query.Add("password", requestToken.password);
            query.Add("service", "moodle_mobile_app");
            query.Add("uuid", requestToken.uuid);
            query.Add("appid", requestToken.appid);
            // Name, model and version each pass through Helpers.Truncate with 32 as the limit; the
            // other fields are sent as given.
            query.Add("name", Helpers.Truncate(requestToken.name, 32));
            query.Add("model", Helpers.Truncate(requestToken.model, 32));
            query.Add("platform", requestToken.platform);
            query.Add("version", Helpers.Truncate(requestToken.version, 32));

            // Posted as a form, so the password stays out of the URL. Null is returned if the body
            // is the JSON literal null, and a non-JSON body throws from the deserializer, outside
            // the try in PostAsync.
            var body = query.AllKeys.Select(key => new KeyValuePair<string, string>(key, query[key])).ToList();
            return JsonConvert.DeserializeObject<ApiResponseToken>(await PostAsync(_pathTokenPhp, body));
        }

        /// <summary>
        /// Posts four form fields under the server's names user, pwd, email and class, which differ
        /// from the property names. The keys, not the properties, are what the endpoint reads.
        /// </summary>
        public async Task<ApiResponseRegister> Register(ApiRequestRegister requestRegister)
        {
            var body = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("user", requestRegister.Username),
                new KeyValuePair<string, string>("pwd", requestRegister.Password),
                new KeyValuePair<string, string>("email", requestRegister.Email),
                new KeyValuePair<string, string>("class", requestRegister.Class),
            };

            return JsonConvert.DeserializeObject<ApiResponseRegister>(await PostAsync(_pathRegisterPhp, body));
        }

        /// <summary>
        /// The order argument only picks the index inside the parameter name, while the reply is
        /// searched by courseId. For example, order 2 and course 4 send courseids[2]=4 (brackets
        /// URL-encoded) and read overviewfiles.4[0].fileurl. SelectToken treats the 4 there as a
        /// property name.
        /// </summary>
        public async Task<string> GetUserCourseImageUrl(int order, int courseId, string token)
        {
            var query = GetQueryForServerPhp("local_ws_course_overview_file", token);
            query.Add($"courseids[{order}]", $"{courseId}");

            var json = await GetAsync(_pathServerPhp, query);
            var jobject = JsonConvert.DeserializeObject<JObject>(json);
            var jtoken = jobject.SelectToken($"overviewfiles.{courseId}[0].fileurl");//overviewfiles.4[0].fileurl
            // If the reply has no file for this course, there is no URL.
            return jtoken?.ToString();
        }

        /// <summary>
        /// Sends the user id under the userid key and maps the reply straight into a list, with no
        /// further checks.
        /// </summary>
        public async Task<List<ApiResponseCourse>> GetUserCourses(string token, int userId)
        {
            var query = GetQueryForServerPhp("core_enrol_get_users_courses", token);
            query.Add("userid", $"{userId}");

            return JsonConvert.DeserializeObject<List<ApiResponseCourse>>(await GetAsync(_pathServerPhp, query));
        }

        /// <summary>
        /// Only the three shared keys are sent, with no function-specific parameter.
        /// </summary>
        public async Task<ApiResponseUser> GetUserInfo(string token)
        {
            var query = GetQueryForServerPhp("core_webservice_get_site_info", token);
            return JsonConvert.DeserializeObject<ApiResponseUser>(await GetAsync(_pathServerPhp, query));
        }

        /// <summary>
        /// Sends courseId as courseid, and the whole reply becomes one ApiResponseLessons object.
        /// </summary>
        public async Task<ApiResponseLessons> GetUserLessons(int courseId, string token)
        {
            var query = GetQueryForServerPhp("mod_resource_get_resources", token);
            query.Add("courseid", $"{courseId}");

            return JsonConvert.DeserializeObject<ApiResponseLessons>(await GetAsync(_pathServerPhp, query));
        }

        /// <summary>
        /// Sends the error fields as a GET query to the separate error endpoint and discards the
        /// reply. A failure to send still surfaces to the caller as ApiException.
        /// </summary>
        public async Task SendError(APIRequestError apiRequestError)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("ErrorMessage", apiRequestError.ErrorMessage);
            query.Add("ExtraInfo", apiRequestError.ExtraInfo);
            query.Add("ErrorSource", apiRequestError.ErrorSource);
            query.Add("ErrorStackTrace", apiRequestError.ErrorStackTrace);
            query.Add("ModelApp", apiRequestError.ModelApp);
            query.Add("UserId", $"{apiRequestError.UserId}");

            await GetAsync(_pathSenderror, query);
        }

        /// <summary>
        /// This call and those after it send a JSON object serialized from a dictionary, e.g.
        /// {"userid":"7","token":"t",...}. The keys receipt-data and transaction_id are the names
        /// the server reads.
        /// </summary>
        public async Task<APIResponseSubscriptionActivation> SubscriptionActivation(APIRequestSubscriptionActivation requestSubscriptionActivation)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("userid", requestSubscriptionActivation.UserID);
            requestData.Add("token", requestSubscriptionActivation.Token);
            requestData.Add("class", requestSubscriptionActivation.Class);
            requestData.Add("receipt-data", requestSubscriptionActivation.Receipt);
            requestData.Add("transaction_id", requestSubscriptionActivation.TransactionId);

            // Same split as in GetAsync and PostAsync, written inline. As with PostAsync, the
            // status code is not checked before the body is deserialized.
            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathSubscriptionActivation, content);

                return JsonConvert.DeserializeObject<APIResponseSubscriptionActivation>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        /// <summary>
        /// userId is formatted with string interpolation, so it reaches the JSON as a string such
        /// as "12", not as a number.
        /// </summary>
        public async Task<APIResponseGetDevices> GetDevices(string token, int userId)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("userid", $"{userId}");
            requestData.Add("token", token);

            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathGetDevices, content);

                return JsonConvert.DeserializeObject<APIResponseGetDevices>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        /// <summary>
        /// Same JSON shape as GetDevices, plus an id key carrying deviceId.
        /// </summary>
        public async Task<APIResponseRemoveDevice> RemoveDevice(string token, int userId, int deviceId)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("userid", $"{userId}");
            requestData.Add("token", token);
            requestData.Add("id", $"{deviceId}");

            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathRemoveDevice, content);

                return JsonConvert.DeserializeObject<APIResponseRemoveDevice>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        /// <summary>
        /// Sends only the token; the dates returned come entirely from the server reply.
        /// </summary>
        public async Task<APIResponseCurrentSemesterDates> GetCurrentSemesterDates(string token)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("token", token);

            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathGetCurrentSemester, content);

                return JsonConvert.DeserializeObject<APIResponseCurrentSemesterDates>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        /// <summary>
        /// Posts userid, token and id to the first download endpoint. IncrementDownloadLesson sends
        /// an identical object to a second endpoint, and this class leaves any ordering between the
        /// two to its callers.
        /// </summary>
        public async Task<APIResponseCheckDownloadLessons> CheckDownloadLesson(string token, int userId, int lessonId)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("userid", $"{userId}");
            requestData.Add("token", token);
            requestData.Add("id", $"{lessonId}");

            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathCheckDownloadLesson, content);

                return JsonConvert.DeserializeObject<APIResponseCheckDownloadLessons>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }

        public async Task<APIResponseIncrementDownloadLesson> IncrementDownloadLesson(string token, int userId, int lessonId)
        {
            var requestData = new Dictionary<string, string>();
            requestData.Add("userid", $"{userId}");
            requestData.Add("token", token);
            requestData.Add("id", $"{lessonId}");

            try//! try catch needed to avoid app crash if an exception occured
            {
                var content = new StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
                var result = await _httpClient.PostAsync(_pathIncrementDownloadLesson, content);

                return JsonConvert.DeserializeObject<APIResponseIncrementDownloadLesson>(await result.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException httpEx)
            {
                // Possibly a timeout or network error.
                throw new ApiException("catch HttpRequestException", httpEx);
            }
            catch (Exception ex)
            {
                // Something else went wrong.
                var apiException = new ApiException("catch Exception", ex);
                Crashes.TrackError(apiException);
                throw apiException;
            }
        }
        #endregion

        /// <summary>
        /// Releases the shared HttpClient; the instance cannot make further calls afterwards.
        /// </summary>
        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
