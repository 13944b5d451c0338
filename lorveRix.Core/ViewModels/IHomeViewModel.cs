/*
 * Loads courses, either with no argument or for a given count.
 */
using System.Threading.Tasks;

namespace lorveRix.Core.ViewModels
{
    public interface IHomeViewModel
    {
        Task LoadCourses();

        Task LoadCourses(int count);
    }
}
