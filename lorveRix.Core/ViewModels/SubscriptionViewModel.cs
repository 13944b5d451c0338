/*
 * Runs a class subscription purchase. Initialize loads the price and currency from
 * SubscriptionService and, if a transaction proof is already stored, publishes a successful
 * SubscriptionCompletedMessage itself. Prepare subscribes to that message and wires the subscribe
 * command. Subscribe asks for confirmation and starts the purchase, but the outcome arrives only
 * through the message, whose handler sets IsProcessing and Done. OnException resets both flags and
 * handles SubscriptionException separately, closing the view if initialization never completed.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using static lorveRix.Core.Localization.Messages;

namespace lorveRix.Core.ViewModels
{
    public class SubscriptionViewModel : BaseViewModel
    {
        private string _class;
        private string _priceWithoutCurrency;
        private string _price;
        private string _currency;
        /// <summary>
        /// This is true only after Initialize finishes without throwing; OnException uses it to
        /// decide whether to close the view.
        /// </summary>
        private bool _isInit;
        private bool _isProcessing;
        private bool _done;

        private MvxNotifyTask _subscribeNotifyTask;

        private SubscriptionService
            _subscriptionService;

        private MvxSubscriptionToken
            _subscriptionCompletedToken;

        private async Task Subscribe()
        {
            // Without a chosen class, both flags are reset and an alert is shown before any
            // confirmation or service call.
            if (string.IsNullOrEmpty(Class))
            {
                IsProcessing = false;
                Done = false;

                UserDialogs
                    .Instance
                    .Alert(YouHaveToChooseClass, null, OkMessage);
                return;
            }

            // The text is a fixed prefix followed by the raw price and currency, so price 9.99 and
            // currency USD end it with "9.99 USD".
            var confirm = await UserDialogs
                .Instance
                .ConfirmAsync(new ConfirmConfig()
                {
                    Message = String.Format("أنت على وشك الاشتراك مقابل " + _priceWithoutCurrency + " " + _currency),
                    Title = "الاشتراك",
                    OkText = OkMessage,
                    CancelText = CancelMessage
                });

            if (!confirm)
                return;

            // IsProcessing stays true until the completion handler or OnException clears it. A
            // cancelled confirmation above leaves both flags as they were.
            IsProcessing = true;

            UserDialogs
                .Instance
                .ShowLoading(SubscriptionActivation);

            if (!_subscriptionService.CanMakePayments())
            {
                UserDialogs
                    .Instance
                    .Alert(PurchasesNotAllowedMessage, null, OkMessage);
            }

            // The outcome is reported through SubscriptionCompletedMessage. On success, the
            // handler in Prepare hides the loading dialog shown above; on failure, OnException
            // does.
            await _subscriptionService.Subscribe(Class);
        }

        public SubscriptionViewModel(SubscriptionService subscriptionService, IApplicationService applicationService, 
            IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider) 
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _subscriptionService = subscriptionService;
        }

        public override void Prepare()
        {
            SubscribeCommand = new MvxCommand(() =>
            {
                SubscribeNotifyTask = MvxNotifyTask
                    .Create(() => Subscribe(), OnException);
            });

            // A failed receipt passes its Error to OnException, so Receipt.Error is treated as an
            // Exception there.
            _subscriptionCompletedToken = Messenger.Subscribe((SubscriptionCompletedMessage msg) =>
            {
                IsProcessing = false;

                if (msg.Receipt.Succeed)
                {
                    Done = true;

                    UserDialogs.Instance.HideLoading();
                }                    
                else
                    OnException(msg.Receipt.Error);                
            });
        }

        public override async Task Initialize()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(" ");

                var info = await _subscriptionService.GetSubscriptionInfo();

                _priceWithoutCurrency = info.Price;
                _currency = info.Currency;
                // Price puts the currency first, so USD and 9.99 give "USD 9.99", while the
                // confirmation text in Subscribe puts the price first.
                Price = _currency + " " + _priceWithoutCurrency;

                // With a stored proof, the success path is replayed: Done is set and the
                // completion message is published, which this view model's own handler from
                // Prepare also receives.
                if (await _subscriptionService.IsTransactionProofExist())
                {
                    IsProcessing = false;
                    Done = true;

                    UserDialogs.Instance.ShowLoading(SubscriptionActivation);

                    Messenger.Publish(new SubscriptionCompletedMessage(this, new Receipt()
                    {
                        Succeed = true
                    }));
                }
              
                UserDialogs.Instance.HideLoading();

                _isInit = true;
            }
            catch (Exception ex)
            {
                // After a failed initialization, any later SubscriptionException closes the view.
                _isInit = false;
                OnException(ex);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            Messenger.Unsubscribe<SubscriptionCompletedMessage>(_subscriptionCompletedToken);
        }

        #region Properties

        public string Class
        {
            get => _class;
            set { SetProperty(ref _class, value); }
        }

        public string Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                SetProperty(ref _isProcessing, value);
            }
        }

        public bool Done
        {
            get => _done;
            set
            {
                SetProperty(ref _done, value);
            }
        }

        public MvxNotifyTask SubscribeNotifyTask
        {
            get { return _subscribeNotifyTask; }
            private set { SetProperty(ref _subscribeNotifyTask, value); }
        }

        public IMvxCommand SubscribeCommand
        {
            get;
            private set;
        }

        #endregion

        protected override void OnException(Exception exception)
        {
            IsProcessing = false;
            Done = false;

            UserDialogs
                .Instance
                .HideLoading();

            // A SubscriptionException shows an alert with its message and closes the view only if
            // it happened before Initialize completed. Other exceptions go to the base handler.
            if (exception is SubscriptionException)
            {
                if (!_isInit)
                    NavigationService.Close(this);

                UserDialogs
                    .Instance
                    .Alert(exception.Message, null, null);
            }
            else
                base.OnException(exception);
        }
    }
}
