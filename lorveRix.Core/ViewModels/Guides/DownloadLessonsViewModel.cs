/*
 * Builds the download guide text once, in Prepare, by joining four fixed points into Content, each
 * on its own line behind a bullet.
 */
using lorveRix.Core.Services.Interface;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.ViewModels.Guides
{
    /// <summary>
    /// The guide page on downloading lessons; Content holds its points.
    /// </summary>
    public class DownloadLessonsViewModel : BaseViewModel
    {
        public DownloadLessonsViewModel(IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
        }

        /// <summary>
        /// Content has a plain setter that raises no change notification, so a view only sees it if
        /// it binds after Prepare has run.
        /// </summary>
        public string Content { get; set; }
        #region Properties
        private string _point1Text = "يمكنك تحميل الدروس على جهازك لمشاهدتها دون اتصال بالإنترنت، حيث يتم احتساب كل تحميل لدى المنصة ولكل درس عدد محدود من مرات التحميل";
        private string _point2Text = "تبقى الدروس المحملة متاحة دون اتصال لمدة 30 يوما من آخر اتصال، بعدها يتم حذفها ويجب عليك تسجيل الدخول من جديد";
        /// <summary>
        /// The 50 megabyte figure here repeats the one in Messages.DiskFullWarningMessage.
        /// </summary>
        private string _point3Text = "تأكد من وجود مساحة كافية على جهازك، سيظهر لك تنبيه عندما تقل المساحة المتاحة عن 50 ميغابايت";
        private string _point4Text = "عند حذف الجهاز من قائمة الأجهزة سيتم حذف جميع الدروس التي تم تحميلها فيه";
        #endregion

        public override void Prepare()
        {
            base.Prepare();
            // The result is "● p1\n● p2\n● p3\n● p4". The first bullet has no leading newline, and
            // each later bullet follows one.
            Content = "● " + _point1Text + "\n● " + _point2Text + "\n● " + _point3Text + "\n● " + _point4Text;
        }
    }
}
