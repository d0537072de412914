/*
 * Handles push-notification follow-up for the logged-in account and registers the device with an
 * Azure Notification Hub. ProcessPush refreshes the customer main screen or synchronises user
 * business objects, depending on the user type in StaticData. SendRegistrationToServer first
 * deletes existing hub registrations tagged with the device id. It then creates one new FCM or
 * APNs registration with that tag and records both ids in Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iService.Enum;
using iService.Models;
using iService.Models.LanneviaBusinessObjects;
using Microsoft.Azure.NotificationHubs;
using Incident = iService.Models.LanneviaBusinessObjects.Incident;
using Task = iService.Models.LanneviaBusinessObjects.Task;

namespace iService.Helpers
{
    public class PushNotificationUpdate
    {
        public async void ProcessPush()
        {
            if (StaticData.Instance.IsLoggedIn && StaticData.Instance.Type == UserType.Customer)
            {
                // The screen key is the runtime type name of the current customer selection,
                // passed together with the existing ShowClosed setting.
                StaticData.Instance.SetMainScreen(StaticData.Instance.CustomerSelectLanneviaObjects.GetType().Name,
                    StaticData.Instance.ShowClosed, false);
            }

            if (StaticData.Instance.IsLoggedIn && StaticData.Instance.Type == UserType.User)
            {
                // A user session synchronises four object kinds in one call: incidents, tasks,
                // approvals and work orders.
                await new LanneviaUpload().Synchronise(new List<UserLanneviaObjects> { new Incident(), new Task(), new Approval(), new WorkOrder() });
            }
        }

        public async void SendRegistrationToServer(string deviceId, string token, string platform)
        {
            var hub = new NotificationHubClient(AppConstants.ManagingConnectionString, AppConstants.NotificationHubName);

            try
            {
                // Each round fetches up to 10 tagged registrations and deletes them, repeating
                // until the query comes back empty.
                while (true)
                {
                    var registrations = await hub.GetRegistrationsByTagAsync(deviceId, 10);

                    if (!registrations.Any())
                    {
                        break;
                    }

                    foreach (var registration in registrations)
                    {
                        await hub.DeleteRegistrationAsync(registration);
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure during cleanup is shown but does not stop the new registration below.
                Display.DisplayMessage("Push Notification error", $"Failed to register for Push notifications: {ex.Message}", "OK");
            }

            try
            {
                var registrationId = await hub.CreateRegistrationIdAsync().ConfigureAwait(false);

                RegistrationDescription registration = null;

                // Only "fcm" and "apn" are recognised; any other platform string returns without
                // registering or touching Settings.
                switch (platform)
                {
                    case "fcm":
                        registration = new FcmRegistrationDescription(token);
                        break;
                    case "apn":
                        registration = new AppleRegistrationDescription(token);
                        break;
                }

                if (registration == null)
                {
                    return;
                }

                registration.RegistrationId = registrationId;
                // Tagging with deviceId is what lets the cleanup loop find this registration on
                // the next call.
                registration.Tags = new HashSet<string> { deviceId };
                var _ = await hub.CreateOrUpdateRegistrationAsync(registration).ConfigureAwait(false);

                // Settings are written only after the hub call has completed without an exception.
                Settings.DeviceId = deviceId;
                Settings.MobileDeviceRegistrationId = registrationId;
            }
            catch (Exception ex)
            {
                Display.DisplayMessage("Registration Error", $@"Error registering device: {ex}", "OK");
            }
        }
    }
}
