using lorveRix.Core.ClientApi;
using lorveRix.Core.Models;
using MvvmValidation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace lorveRix.Core.Utils
{
    /// <summary>
    /// Small conversions the services and view models share: text and JSON bytes, sizes, e-mail
    /// format, the meaning of a token reply, and the portal's replies turned into models.
    /// </summary>
    public static class Helpers
    {
        public static string Truncate(string value, int maxLength)
        {
            return value?.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        public static byte[] StringToBytes(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        public static string BytesToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// The object is kept as UTF-8 JSON.
        /// </summary>
        public static byte[] ObjectToByteArray(this object value)
        {
            return StringToBytes(JsonConvert.SerializeObject(value));
        }

        public static T ByteArrayToObject<T>(this byte[] bytes)
        {
            return JsonConvert.DeserializeObject<T>(bytes.BytesToString());
        }

        public static ulong ToMB(this ulong bytes)
        {
            return bytes / (1024 * 1024);
        }

        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A token means the sign-in succeeded; token.php's error codes name the refusals, and any
        /// other reply is an error carrying its text.
        /// </summary>
        public static LoginResult TreatLoginResult(ApiResponseToken response)
        {
            if (!string.IsNullOrEmpty(response.token))
            {
                return new LoginResult { LoginState = LoginState.OK };
            }

            switch (response.errorcode)
            {
                case "invalidlogin":
                    return new LoginResult { LoginState = LoginState.InvalidLoginPassword };
                case "invaliddevice":
                    return new LoginResult { LoginState = LoginState.InvalidDevice };
                default:
                    return new LoginResult { LoginState = LoginState.Error, TheException = new Exception("token.php : " + response.errorcode + " " + response.error) };
            }
        }

        /// <summary>
        /// Each lesson plays its first content file, whose URL needs the token to be read.
        /// </summary>
        public static List<Lesson> ConvertTo(this ApiResponseLessons lessons, string token)
        {
            return lessons.resources.Select((l, i) => new Lesson
            {
                Id = l.id,
                CourseId = l.course,
                Title = l.name,
                Url = l.contentfiles[0].fileurl + "?token=" + token,
                Order = i
            }).ToList();
        }

        public static List<DeviceInfo> ConvertTo(this List<APIResponseDevice> devices)
        {
            return devices.Select(d => new DeviceInfo
            {
                Id = d.Id,
                UUID = d.UUID,
                Name = d.Name,
                Model = d.Model,
                Platform = d.Platform,
                Version = d.Version,
                Date = d.Date
            }).ToList();
        }

        /// <summary>
        /// Order is the course's place in the portal's list, which the overview image request uses.
        /// </summary>
        public static List<Course> ConvertTo(this List<ApiResponseCourse> courses)
        {
            return courses.Select((c, i) => new Course
            {
                Id = c.id,
                Title = c.fullname,
                Summary = c.summary,
                Order = i
            }).ToList();
        }

        /// <summary>
        /// Each error's text, keyed by the property it is about.
        /// </summary>
        public static ObservableDictionary<string, string> AsObservableDictionary(this ValidationResult result)
        {
            var errors = new ObservableDictionary<string, string>();
            foreach (var error in result.ErrorList)
            {
                errors[error.Target] = error.ErrorText;
            }

            return errors;
        }
    }
}
