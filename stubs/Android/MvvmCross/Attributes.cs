// Stands in for MvvmCross.Platforms.Android.Presenters.Attributes: how a view is presented.
using System;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>How the fragment manager's back stack is popped.</summary>
    public enum MvxPopBackStack
    {
        UseSettingForManager
    }

    /// <summary>The view is an activity of its own.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }

    /// <summary>The view is a fragment shown in the content view of the host view model's activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentPresentationAttribute : Attribute
    {
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType, int fragmentContentId)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
        }

        public Type ActivityHostViewModelType { get; }

        public int FragmentContentId { get; }

        public bool AddToBackStack { get; set; }

        public MvxPopBackStack PopBackStack { get; set; }
    }
}
