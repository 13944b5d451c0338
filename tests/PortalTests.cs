using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The portal's refusals that no job reaches from the screens (the app's own checks come first), through the app's
    /// ClientApiService and LessonDownloader against the portal stand-in.
    /// </summary>
    public class PortalTests : AppHarness
    {
        [Fact]
        public async Task PortalRefusesMissingFieldsOthersDataStolenTokensAndEmptyReceipts()
        {
            SignIn();
            var token = Mvx.IoCProvider.Resolve<IApplicationService>().Token;
            var api = new ClientApiService();

            var missing = await api.Register(new ApiRequestRegister { Username = "newpupil2", Password = "Newpupil1", Email = "y@school.example", Class = "" });
            Assert.Equal((false, "class"), (missing.Succeed, missing.Input));
            Assert.Equal("invalid_token", (await api.GetDevices(token, 3)).Error);
            var request = new APIRequestSubscriptionActivation { UserID = "2", Token = token, Class = "10", Receipt = "", TransactionId = "T-1" };
            Assert.Equal("invalid_receipt", (await api.SubscriptionActivation(request)).Error);
            using (var http = new HttpClient())
            {
                var lesson = (await api.GetUserLessons(4, token)).ConvertTo(token).First();
                Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync(lesson.Url.Replace(token, "stolen"))).StatusCode);
            }
        }

        [Fact]
        public async Task DownloaderStoresNothingWhenThePortalRefusesToCountTheDownload()
        {
            SignIn();
            var app = Mvx.IoCProvider.Resolve<IApplicationService>();
            var lesson = (await new ClientApiService().GetUserLessons(4, app.Token)).ConvertTo(app.Token).First();
            lock (Portal.State) Student.Downloads[lesson.Id] = 2;

            await app.GetLessonDownloader(lesson).Start();
            Line("alert", lesson.Title + ": " + Messages.ExeedLessonDownloadingMessage);
            Assert.False(Stored($"2/lessons/{lesson.Id}.mp4") || Stored($"2/lessons/{lesson.Id}.info"));
        }
    }
}
