/*
 * Wraps one Course for a list row and passes most fields straight through; only ImageUrl keeps its
 * own notifying copy, and setting it also writes the value back onto the wrapped course.
 */
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.ViewModels;

namespace lorveRix.Core.ViewModels
{
    public class CourseListitemViewModel : MvxNotifyPropertyChanged
    {
        private Models.Course _course;

        string _imageUrl;

        public CourseListitemViewModel(Models.Course course)
        {
            _course = course;
        }

        public int Id => _course.Id;
        public string Title => _course.Title;
        public string Summary => _course.Summary;
        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                _course.ImageUrl = value;
                SetProperty(ref _imageUrl, value);
            } 
        }
        public int Order => _course.Order;
        public Models.Course Course => _course;
    }
}
