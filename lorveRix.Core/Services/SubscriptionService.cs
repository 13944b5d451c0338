/*
 * Runs a subscription from the store to the portal. Setup opens the billing connection that the
 * store calls go through. Subscribe buys the product, then sends the purchase token and id to the
 * portal for activation. Only after the portal accepts does it write the transaction id to a
 * per-user proof file and publish a successful receipt. A refused payment or a refused activation
 * publishes a failed receipt holding a SubscriptionException instead of throwing.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using Plugin.InAppBilling;
using System.Linq;
using System.Threading.Tasks;

namespace lorveRix.Core.Services
{
    /// <summary>
    /// Buys the subscription through the phone's store, activates it on the portal and keeps the
    /// transaction as proof in "{UserId}/subscription."; the outcome is published as
    /// SubscriptionCompletedMessage.
    /// </summary>
    public class SubscriptionService
    {
        const string ProductId = "com.lorverix.app.subscription";

        IClientApiService _clientApiService;
        IMvxFileStore _fileStore;
        IMvxMessenger _messenger;

        public SubscriptionService(IClientApiService clientApiService, IMvxFileStore fileStore, IMvxMessenger messenger)
        {
            _clientApiService = clientApiService;
            _fileStore = fileStore;
            _messenger = messenger;
        }

        /// <summary>
        /// Resolved on use: ApplicationService itself takes this service in its constructor.
        /// </summary>
        IApplicationService ApplicationService => Mvx.IoCProvider.Resolve<IApplicationService>();

        /// <summary>
        /// The path includes the user id, so user 42 gives "42/subscription.". Each account on the
        /// device therefore has its own proof, and the path depends on who is signed in when it is
        /// read.
        /// </summary>
        string ProofFile => string.Format("{0}/subscription.", ApplicationService.UserCredentials.UserId);

        public async Task Setup()
        {
            await CrossInAppBilling.Current.ConnectAsync();
        }

        public async Task<(string Price, string Currency)> GetSubscriptionInfo()
        {
            // First throws when the store returns no products, so a missing product reaches the
            // caller as an exception.
            var product = (await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, ProductId)).First();

            return (product.LocalizedPrice, product.CurrencyCode);
        }

        public bool CanMakePayments()
        {
            return CrossInAppBilling.Current.CanMakePayments;
        }

        /// <summary>
        /// Only the file's presence counts; its content, the transaction id, is never read.
        /// </summary>
        public Task<bool> IsTransactionProofExist()
        {
            return Task.FromResult(_fileStore.Exists(ProofFile));
        }

        public async Task Subscribe(string @class)
        {
            InAppBillingPurchase purchase;
            // Only a purchase failure reported by the store becomes a failed receipt; any other
            // exception from the purchase reaches the caller.
            try
            {
                purchase = await CrossInAppBilling.Current.PurchaseAsync(ProductId, ItemType.Subscription);
            }
            catch (InAppBillingPurchaseException)
            {
                PublishFailure(Messages.SubscriptionPaymentFailedMessage);
                return;
            }

            // The store's purchase token goes out as Receipt and its id as TransactionId. An
            // exception from this call is not caught, so no receipt is published in that case.
            var response = await _clientApiService.SubscriptionActivation(new APIRequestSubscriptionActivation
            {
                UserID = ApplicationService.UserCredentials.UserId.ToString(),
                Token = ApplicationService.Token,
                Class = @class,
                Receipt = purchase.PurchaseToken,
                TransactionId = purchase.Id
            });
            if (!response.Succeed)
            {
                PublishFailure(Messages.SubscriptionActivationFailedMessage);
                return;
            }

            // Written only after the portal confirmed activation, so this method never leaves
            // proof for a purchase that was not activated.
            _fileStore.WriteFile(ProofFile, Helpers.StringToBytes(purchase.Id));
            _messenger.Publish(new SubscriptionCompletedMessage(this, new Receipt { Succeed = true, TransactionId = purchase.Id }));
        }

        void PublishFailure(string message)
        {
            _messenger.Publish(new SubscriptionCompletedMessage(this, new Receipt { Succeed = false, Error = new SubscriptionException(message) }));
        }
    }
}
