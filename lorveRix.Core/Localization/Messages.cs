/*
 * Holds the user-facing texts as compile-time constants, grouped by screen or concern. Callers use
 * them as they stand, or pass the two strings with {0} to string.Format with one argument. Because
 * they are const, their values are copied into callers in other assemblies at build time, so
 * changing a text means rebuilding those callers too. The texts are fixed in one language and do
 * not pass through the Strings resource manager.
 */
namespace lorveRix.Core.Localization
{
    /// <summary>
    /// The texts the view models and services show: titles, alerts, rule messages, toasts, the
    /// social links and the formats filled with string.Format.
    /// </summary>
    public static class Messages
    {
        #region titles
        public const string AboutViewTitle = "حول التطبيق";
        public const string GuidesViewTitle = "دليل الاستخدام";
        public const string HomeViewTitle = "موادي";
        public const string ProfileViewTitle = "الملف الشخصي";
        public const string RegisterViewTitle = "حساب جديد";
        public const string SettingsViewTitle = "إدارة الأجهزة";
        public const string ErrorTitle = "خطأ";
        public const string AccountInformationText = "معلومات الحساب";
        #endregion

        #region buttons
        public const string OkMessage = "موافق";
        public const string CancelMessage = "إلغاء";
        #endregion

        #region connectivity and errors
        /// <summary>
        /// This pair matches the two values of ConnectivityStateMessage.IsConnected.
        /// </summary>
        public const string ConnectionMessage = "تم الاتصال بالإنترنت";
        public const string NoConnectionMessage = "لا يوجد اتصال بالإنترنت";
        public const string NetworkIssueMessage = "تعذر الاتصال بالمنصة، يرجى التحقق من اتصالك بالإنترنت";
        public const string UnhandledExceptionMessage = "حدث خطأ غير متوقع، يرجى المحاولة لاحقا";
        public const string DiskFullMessage = "لا توجد مساحة كافية على جهازك لتحميل الدرس";
        /// <summary>
        /// The 50 megabyte figure is part of the wording, not a parameter. The download guide page
        /// repeats the same figure, so the two texts must change together.
        /// </summary>
        public const string DiskFullWarningMessage = "المساحة المتاحة على جهازك أقل من 50 ميغابايت، يرجى تحرير بعض المساحة";
        #endregion

        #region login and register
        public const string UsernameRequiredRuleMessage = "اسم المستخدم مطلوب";
        public const string PasswordRequiredRuleMessage = "كلمة المرور مطلوبة";
        public const string EmailRequiredRuleMessage = "البريد الإلكتروني مطلوب";
        public const string ClassRequiredRuleMessage = "يرجى اختيار الصف الدراسي";
        public const string InvalidLoginMessage = "اسم المستخدم أو كلمة المرور غير صحيحة";
        /// <summary>
        /// Matches the invaliddevice refusal, which Helpers.TreatLoginResult maps to
        /// LoginState.InvalidDevice.
        /// </summary>
        public const string InvalidDeviceMessage = "لا يمكن تسجيل الدخول من هذا الجهاز، لقد تجاوزت عدد الأجهزة المسموح بها لحسابك";
        public const string PasswordHasChangedMessage = "تعذر تسجيل الدخول تلقائيا، ربما تم تغيير كلمة المرور، يرجى تسجيل الدخول من جديد";
        /// <summary>
        /// The 8 to 12 character range exists only as words here and in the password length text,
        /// so a change to the allowed lengths means editing both strings.
        /// </summary>
        public const string RegisteringInvalidUsernameLength = "يجب أن يتكون اسم المستخدم من 8 إلى 12 حرفا";
        public const string RegisteringPasswordNeedOneCapitalLetter = "يجب أن تحتوي كلمة المرور على حرف كبير واحد على الأقل";
        public const string RegisteringPasswordNeedOneLowerLetter = "يجب أن تحتوي كلمة المرور على حرف صغير واحد على الأقل";
        public const string RegisteringInvalidPasswordLength = "يجب أن تتكون كلمة المرور من 8 إلى 12 حرفا";
        public const string RegisteringRepasswordNotMatchMessage = "كلمتا المرور غير متطابقتين";
        public const string RegisteringInvalidEmailFormatMessage = "صيغة البريد الإلكتروني غير صحيحة";
        public const string RegisteringUsernameExistedMessage = "اسم المستخدم مستعمل من قبل";
        public const string RegisteringEmailExistedMessage = "البريد الإلكتروني مستعمل من قبل";
        #endregion

        #region lessons
        /// <summary>
        /// {0} is the lesson's title.
        /// </summary>
        public const string DownloadingLessonCompletedMessage = "تم تحميل الدرس {0} بنجاح";
        /// <summary>
        /// Matches the cannot_download error that download_second returns once the limit is passed.
        /// </summary>
        public const string ExeedLessonDownloadingMessage = "لقد تجاوزت عدد مرات التحميل المسموح بها لهذا الدرس";
        #endregion

        #region devices
        public const string DevicesListEmptyMessage = "لا يمكن عرض قائمة الأجهزة دون اتصال بالإنترنت";
        public const string RemoveDevicesTips = "اضغط على الجهاز الذي تريد حذفه من القائمة";
        public const string ConfirmRemoveDeviceMessage = "هل أنت متأكد من حذف هذا الجهاز؟ سيتم حذف جميع الدروس التي تم تحميلها فيه";
        public const string RemoveDeviceExeedMessage = "لقد استنفدت عدد مرات حذف الأجهزة المسموح بها في هذا الفصل";
        /// <summary>
        /// Together with the one-removal and many forms, these texts cover every count of removals
        /// left, as given by APIResponseRemoveDevice.NbRemoveDevices. A count of 0 matches this
        /// text and 1 the next. A count of 3 matches the many form, where string.Format puts 3 in
        /// place of {0}.
        /// </summary>
        public const string RemoveDevicesZeroChanceMessage = "تم حذف الجهاز، لم تبق لك أي فرصة لحذف جهاز في هذا الفصل";
        public const string RemoveDevicesOneChanceMessage = "تم حذف الجهاز، بقيت لك فرصة واحدة لحذف جهاز في هذا الفصل";
        /// <summary>
        /// {0} is the number of removals left this semester.
        /// </summary>
        public const string RemoveDevicesManyChanceMessage = "تم حذف الجهاز، بقيت لك {0} فرص لحذف الأجهزة في هذا الفصل";
        #endregion

        #region subscription
        public const string YouHaveToChooseClass = "يجب عليك اختيار الصف الدراسي أولا";
        public const string SubscriptionActivation = "جاري تفعيل الاشتراك...";
        /// <summary>
        /// Matches the case where SubscriptionService.CanMakePayments returns false.
        /// </summary>
        public const string PurchasesNotAllowedMessage = "عمليات الشراء غير مسموح بها على هذا الجهاز";
        /// <summary>
        /// SubscriptionService.Subscribe wraps this text in a SubscriptionException when the store
        /// purchase throws InAppBillingPurchaseException.
        /// </summary>
        public const string SubscriptionPaymentFailedMessage = "لم تتم عملية الدفع، لم يتم تفعيل الاشتراك";
        /// <summary>
        /// SubscriptionService.Subscribe uses this text when the portal's activation reply has
        /// Succeed set to false.
        /// </summary>
        public const string SubscriptionActivationFailedMessage = "تعذر تفعيل الاشتراك لدى المنصة";
        #endregion

        #region social links
        public const string TwitterUrl = "https://twitter.com/lorverix";
        public const string InstagramUrl = "https://www.instagram.com/lorverix";
        public const string FacebookUrl = "https://www.facebook.com/lorverix";
        public const string YoutubeUrl = "https://www.youtube.com/c/lorverix";
        #endregion
    }
}
