using Android.App;
using Android.OS;

using MvvmCross.Platforms.Android.Presenters.Attributes;

using lorveRix.Core.ViewModels.Guides;
using lorveRix.Droid.Common;

namespace lorveRix.Droid.Views.Guides
{
    /// <summary>
    /// The guides screen: buttons for each guide page, and the content area (guides_content) the pages show in.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme")]
    public class GuidesView : ToolbaredActivity<GuidesViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.guides);
            InitToolbar(Resource.Id.tool_bar);
        }
    }
}
