using System;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// The outcome of a subscription: the store's transaction when it succeeded, else the error to show.
    /// </summary>
    public class Receipt
    {
        public bool Succeed { get; set; }
        public Exception Error { get; set; }
        public string TransactionId { get; set; }
    }
}
