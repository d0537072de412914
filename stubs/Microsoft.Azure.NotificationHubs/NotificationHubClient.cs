// Stands in for the push service's NotificationHubClient (package Microsoft.Azure.NotificationHubs):
// each hub, named by its connection string and hub name, keeps the device registrations it is
// given in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Azure.NotificationHubs
{
    /// <summary>
    /// A client of one notification hub: creates, lists and deletes its registrations.
    /// </summary>
    public class NotificationHubClient
    {
        private static readonly Dictionary<string, Dictionary<string, RegistrationDescription>> Hubs =
            new Dictionary<string, Dictionary<string, RegistrationDescription>>();

        private readonly Dictionary<string, RegistrationDescription> _registrations;

        /// <summary>
        /// A client of the hub of that name behind that connection string.
        /// </summary>
        public NotificationHubClient(string connectionString, string notificationHubPath)
        {
            lock (Hubs)
            {
                var key = connectionString + "\n" + notificationHubPath;
                if (!Hubs.TryGetValue(key, out _registrations))
                {
                    _registrations = new Dictionary<string, RegistrationDescription>();
                    Hubs.Add(key, _registrations);
                }
            }
        }

        /// <summary>
        /// A new registration id, not yet used by a registration.
        /// </summary>
        public Task<string> CreateRegistrationIdAsync()
        {
            return Task.FromResult(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Stores the registration under its id, replacing the one stored there before.
        /// </summary>
        public Task<T> CreateOrUpdateRegistrationAsync<T>(T registration) where T : RegistrationDescription
        {
            lock (Hubs)
            {
                _registrations[registration.RegistrationId] = registration;
            }

            return Task.FromResult(registration);
        }

        /// <summary>
        /// At most <paramref name="top"/> registrations that carry the tag.
        /// </summary>
        public Task<IReadOnlyList<RegistrationDescription>> GetRegistrationsByTagAsync(string tag, int top)
        {
            lock (Hubs)
            {
                IReadOnlyList<RegistrationDescription> found = _registrations.Values
                    .Where(registration => registration.Tags != null && registration.Tags.Contains(tag))
                    .Take(top)
                    .ToList();
                return Task.FromResult(found);
            }
        }

        /// <summary>
        /// Removes the registration with the id of the given one.
        /// </summary>
        public Task DeleteRegistrationAsync(RegistrationDescription registration)
        {
            lock (Hubs)
            {
                _registrations.Remove(registration.RegistrationId);
            }

            return Task.CompletedTask;
        }
    }
}
