/*
 * Builds one guide text from four fixed Arabic points when the view model is prepared, and exposes
 * it through Content for a view to show. The constructor only passes its services on to
 * BaseViewModel.
 */
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Models;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmValidation;

namespace lorveRix.Core.ViewModels.Guides
{
    public class DevicesManagementViewModel : BaseViewModel
    {
        public DevicesManagementViewModel(IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
        }
        /// <summary>
        /// Stays null until Prepare runs, and as an auto-property it raises no change notification,
        /// so a binding must read it after preparation.
        /// </summary>
        public string Content { get; set; }
        #region Properties
        /// <summary>
        /// The four points are joined in field order, so reordering these fields reorders the
        /// bullets.
        /// </summary>
        private string _point1Text = "يمكنك معرفة كل الأجهزة المستخدمة، حيث يمكنك الوصول الى قائمة الأجهزة المستخدمة عن طريق القائمة الرئيسية";
        private string _point2Text = "يمكنك حذف جهاز ما إذا اردت استبداله او استعمال جهاز آخر، حيث ما عليك الا الضغط على الجهاز المراد حذفه من القائمة بعد تأكيد العملية";
        private string _point3Text = "يسمح لك بمسح جهازين في الفصل الواحد، ننصح باستخدام هذا الخيار عند الضرورة القصوى فقط بعد استخدامك للفرص المتاحة لن تتمكن من تغيير الجهاز";
        private string _point4Text = "عند حذف الجهاز سيتم حذف جميع الدروس التي تم تحميلها فيه، لذلك استخدم هذه الميزة بحذر";

        #endregion

        public override void Prepare()
        {
            base.Prepare();
            // Each point gets its own bullet line with no trailing newline, giving "● p1\n● p2\n●
            // p3\n● p4".
            Content = "● " + _point1Text + "\n● " + _point2Text + "\n● " + _point3Text +"\n● "+ _point4Text;
        }

    }
}
