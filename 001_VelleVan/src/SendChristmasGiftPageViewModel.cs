/*
 * Holds a gift page's bound message, recipient and button state, enables sending from the server's
 * daily count, and on Send posts the gift, notifies, then re-checks the count.
 */
using System;
using Xamarin.Forms;

namespace VelleVan
{
    public class SendChristmasGiftPageViewModel : BasePageViewModel
    {
        public string Message { get => _message; set => SetProperty(ref _message, value); }
        private string _message = "Merry Christmas!";

        /// <summary>
        /// The setter lowercases every assignment, so assigning null throws.
        /// </summary>
        public string Recipient { get => _recipient; set => SetProperty(ref _recipient, value.ToLower()); }
        private string _recipient = "";

        public bool CanSend { get => _canSend; set => SetProperty(ref _canSend, value); }
        private bool _canSend = true;

        public string ButtonMessage { get => _buttonMessage; set => SetProperty(ref _buttonMessage, value); }
        private string _buttonMessage = "Send";

        public SendChristmasGiftPageViewModel() => Initialize();

        private async void Initialize()
        {
            // A count of 2 or more locks the button; anything lower re-enables it.
            if (await HttpManager.GetChristmasGiftCanSend() >= 2)
            {
                ButtonMessage = "Maximum 2 Per Day";
                CanSend = false;
                return;
            }

            CanSend = true;
            ButtonMessage = "Send";
        }

        public async void Send()
        {
            if (!CanSend)
                return;

            if (Recipient.Length <= 0)
                return;

            // Adds a leading 's': "alex" becomes "salex", while "sam" stays unchanged.
            if (Recipient[0] != 's')
                Recipient = $"s{Recipient}";

            // Disabling first blocks a second Send while the request is pending.
            CanSend = false;
            ButtonMessage = "Sending";
            if (await HttpManager.SendChristmasGift(Recipient.ToLower(), Message) == "success")
                MainProgram.mainPage.Notification("Gift Send!");
            else
                MainProgram.mainPage.Notification("Sent Failed");
            // Re-querying sets the final button state, so reaching the limit locks it.
            Initialize();
        }
    }
}
