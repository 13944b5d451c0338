/*
 * Shows the lesson-download guide page as a fragment in the guides screen's guides_content
 * container, not added to the back stack. OnCreateView runs base setup, then inflates the
 * download_lessons layout.
 */
using Android.OS;
using Android.Views;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

using lorveRix.Core.ViewModels.Guides;

namespace lorveRix.Droid.Views.Guides
{
    [MvxFragmentPresentation(
        typeof(GuidesViewModel)
        , Resource.Id.guides_content
        , AddToBackStack = false
        , PopBackStack = MvxPopBackStack.UseSettingForManager
        )]
    public class DownloadLessonsView : MvxFragment<DownloadLessonsViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Binding inflation ties the layout's bound attributes to DownloadLessonsViewModel.
            return this.BindingInflate(Resource.Layout.download_lessons, null);
        }
    }
}
