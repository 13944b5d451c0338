/*
 * Reports free storage space as an unsigned 64-bit number.
 */
using System.Threading.Tasks;

namespace lorveRix.Core.Services.Interface
{
    public interface IStorageService
    {
        Task<ulong> GetFreeSpace();
    }
}
