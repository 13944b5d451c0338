/*
 * Common shape for replies that carry a success flag and an error text.
 */
namespace lorveRix.Core.ClientApi
{
    public interface IAPIResponse
    {
        public bool Succeed { get; set; }

        public string Error { get; set; }
    }
}
