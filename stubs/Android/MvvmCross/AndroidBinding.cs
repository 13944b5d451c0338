// Stands in for MvvmCross.Platforms.Android.Binding.BindingContext: BindingInflate.
using Android.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>Inflates a layout with its MvxBind bindings against the owner's data context.</summary>
    public static class MvxAndroidBindingContextHelpers
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            return new LayoutInflater(Application.Context) { DataContext = owner.BindingContext.DataContext }.Inflate(resourceId, viewGroup);
        }
    }
}
