// Stands in for Plugin.InAppBilling: the phone's app store, which answers unpaid unless a test makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    /// <summary>Holds the store.</summary>
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    /// <summary>The app store's billing.</summary>
    public interface IInAppBilling
    {
        bool CanMakePayments { get; }
        Task<bool> ConnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null);
    }

    /// <summary>Lists products at 9.99 USD; a purchase is refused as unpaid unless PaysForTests is set.</summary>
    public class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>Set by tests only: purchases then succeed.</summary>
        public bool PaysForTests { get; set; }

        public bool CanMakePayments => true;

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Select(id => new InAppBillingProduct { LocalizedPrice = "9.99", CurrencyCode = "USD" }).ToList());
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null)
        {
            if (!PaysForTests) throw new InAppBillingPurchaseException("The payment was not made.");
            var id = Guid.NewGuid().ToString("N");
            return new InAppBillingPurchase { Id = id, PurchaseToken = "receipt-" + id };
        }
    }

    /// <summary>A product on sale.</summary>
    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    /// <summary>A completed purchase.</summary>
    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string PurchaseToken { get; set; }
    }

    /// <summary>A refused purchase.</summary>
    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        {
        }
    }

    /// <summary>Kinds of product.</summary>
    public enum ItemType
    {
        Subscription
    }
}
