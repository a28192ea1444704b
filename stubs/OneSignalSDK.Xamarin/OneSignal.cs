// Stand-in for OneSignalSDK.Xamarin (push notifications): it prints what it is given; push is
// never granted on the device stand-in.
using System;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin.Core
{
    public enum NotificationPermission { NotDetermined, Denied, Authorized, Provisional, Ephemeral }
}

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        public NotificationPermission NotificationPermission { get; private set; } = NotificationPermission.NotDetermined;

        public void Initialize(string appId)
        {
            Console.Error.WriteLine("[OneSignal] initialize " + appId);
        }

        /// <summary>
        /// No prompt is shown and the answer is always Denied, unlike OneSignal, which asks the
        /// user.
        /// </summary>
        public Task<NotificationPermission> PromptForPushNotificationsWithUserResponse()
        {
            Console.Error.WriteLine("[OneSignal] push permission asked");
            NotificationPermission = NotificationPermission.Denied;
            return Task.FromResult(NotificationPermission);
        }

        public Task<bool> SetExternalUserId(string externalId)
        {
            Console.Error.WriteLine("[OneSignal] external user id " + externalId);
            return Task.FromResult(true);
        }

        public Task<bool> RemoveExternalUserId()
        {
            Console.Error.WriteLine("[OneSignal] external user id removed");
            return Task.FromResult(true);
        }
    }
}
