// Stands in for MvvmCross.DroidX.RecyclerView: MvxRecyclerView.
using Android.App;
using Android.Views;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>
    /// A list: one child view per item of ItemsSource, inflated from ItemTemplateId with the item as data context and
    /// rebuilt when the collection changes; clicking a child runs ItemClick with its item.
    /// </summary>
    public class MvxRecyclerView : ViewGroup
    {
        private IEnumerable _itemsSource;

        public int ItemTemplateId { get; set; }

        public ICommand ItemClick { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }
                _itemsSource = value;
                if (value is INotifyCollectionChanged collection)
                {
                    collection.CollectionChanged += OnCollectionChanged;
                }
                OnCollectionChanged(this, null);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RemoveAllViews();
            foreach (var item in _itemsSource?.Cast<object>().ToList() ?? Enumerable.Empty<object>().ToList())
            {
                var view = new LayoutInflater(Application.Context) { DataContext = item }.Inflate(ItemTemplateId, this);
                view.Click += (s, a) =>
                {
                    if (ItemClick?.CanExecute(item) == true)
                    {
                        ItemClick.Execute(item);
                    }
                };
            }
        }
    }
}
