/*
 * Logs a user in by one of two paths, picked from network access: an offline check against a
 * profile and password hash kept on the device, or an online run that fetches service info,
 * validates the token, loads the user profile and caches it. StartLoginAsync shows an activity
 * popup, runs the chosen path on a background task and removes the popup on every exit. The paths
 * share state through StaticData.Instance. ActiveAuthenticatedUser must be set before PasswordHash
 * runs, because its DbKey is the salt. The online path stores the hashed password in SQLite, and a
 * later offline login compares against that stored hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using iService.Connector.Model;
using iService.Enum;
using iService.Models;
using iService.Models.BusinessObjects.Major;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Task = System.Threading.Tasks.Task;

namespace iService.Helpers
{
    public class UserLogin : Login
    {
        /// <summary>
        /// Marks the shared session as a user login. The credentials are kept as given and are
        /// hashed only when compared or stored.
        /// </summary>
        public UserLogin(string companyCode, string username, string password)
        {
            CompanyCode = companyCode;
            Username = username;
            Password = password;
            StaticData.Instance.Type = UserType.User;
        }

        public override async Task<bool> StartLoginAsync()
        {
            var loginResult = false;
            var page = new ActivityPopup();

            try
            {
                await PopupNavigation.Instance.PushAsync(page);
                Models.ViewModels.ActivityPopupViewModel.Instance.Message = AppResources.Login + "...";
                using (var tokenSource = new CancellationTokenSource())
                {
                    // Connectivity is read once when the task starts. Any access level other than
                    // NetworkAccess.Internet, such as ConstrainedInternet, takes the offline path.
                    // The closure writes the result into loginResult.
                    var task = Task.Run(() =>
                    {
                        loginResult = Connectivity.NetworkAccess != NetworkAccess.Internet ? Offline() : Online();
                    }, tokenSource.Token);
                    if (await Task.WhenAny(task).ConfigureAwait(false) == task)
                    {
                        // Awaiting the finished task rethrows any exception from Offline or
                        // Online, so the catch block below shows it as a login error.
                        await task.ConfigureAwait(false);
                        return loginResult;
                    }
                    tokenSource.Cancel();
                    task.Wait(tokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Display.DisplayMessage(AppResources.LoginError, ex.Message, AppResources.OK);
            }
            finally
            {
                // Runs on every exit, including the early return inside the using block, so the
                // popup never stays on screen.
                await PopupNavigation.Instance.RemovePageAsync(page);
            }

            return loginResult;
        }

        /// <summary>
        /// The password as the device keeps it: a PBKDF2 hash salted with the authenticated user's
        /// own random DbKey, so the local databases never hold the password itself.
        /// </summary>
        public static string PasswordHash(string password)
        {
            // Uses 10,000 iterations and a 32-byte output, so the result is always a 44-character
            // Base64 string. The salt comes from ActiveAuthenticatedUser. If that is null, this
            // throws, and the same password gives different hashes under different DbKeys.
            using (var hash = new System.Security.Cryptography.Rfc2898DeriveBytes(password,
                System.Text.Encoding.UTF8.GetBytes(StaticData.Instance.ActiveAuthenticatedUser.DbKey), 10000))
                return Convert.ToBase64String(hash.GetBytes(32));
        }

        /// <summary>
        /// Reads the record id from ActiveUser, so ActiveUser must already be assigned. Only fields
        /// whose Dirty is true are sent, and all others are left out of the save.
        /// </summary>
        private static SaveRequest CreateUserSaveRequest(IEnumerable<FieldTemplateItem> fields)
        {
            var busObject = LanneviaConnector.LanneviaBusinessObjectApi.Instance
                .BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo");

            return new SaveRequest
            {
                BusObRecId = StaticData.Instance.ActiveUser.RecordId,
                BusObId = busObject.BusObId,
                Fields = fields.Where(x => x.Dirty == true).ToList(),
                Persist = true
            };
        }

        /// <summary>
        /// Returns false when the user is unknown or has no MobileUser flag. Also returns false
        /// when an exception inside the try block is shown to the user. Exceptions thrown before
        /// the try reach StartLoginAsync's catch.
        /// </summary>
        private bool GetUser()
        {
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = AppResources.FetchingUserProfile + "...";
            var user = LanneviaConnector.LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3(Username);
            byte[] avatar = null;

            if (user == null)
                return false;

            if (!SetAuthenticatedUser(user.RecordId))
                return false;

            //Http: Gets an avatar is there is one.
            var avatarImageId = user.Fields.SingleOrDefault(x => x.Name == "Avatar")?.Value;
            // The avatar stays null when the Avatar field is missing or empty. SingleOrDefault
            // throws if the user has more than one field named Avatar.
            if (!string.IsNullOrEmpty(avatarImageId))
                avatar =
                    LanneviaConnector.LanneviaCoreApi.Instance.CoreGetGalleryImageV1(
                        avatarImageId);

            var teamResponse = LanneviaConnector.LanneviaTeamsApi.Instance.TeamsGetUsersTeamsV2(user.RecordId);

            try
            {
                // Replaces the shared ActiveUser. The Password set below is the hash, which is the
                // value Offline later compares against.
                StaticData.Instance.ActiveUser = user;
                StaticData.Instance.ActiveUser.Avatar = avatar;
                StaticData.Instance.ActiveUser.Teams = teamResponse.Teams;
                StaticData.Instance.ActiveUser.CompanyCode = CompanyCode;
                StaticData.Instance.ActiveUser.UserName = Username;
                StaticData.Instance.ActiveUser.Password = PasswordHash(Password);

                //Check if Mobile User is set for the user
                if (StaticData.Instance.ActiveUser.ReadFieldInformation("MobileUser") != bool.TrueString)
                {
                    Display.DisplayMessage("Attention",
                        "You are not marked as Mobile user. If this is a mistake please contact your support", "OK");
                    return false;
                }

                //Check for DevceId
                var deviceTypeId = StaticData.Instance.ActiveUser.ReadFieldInformation("MobileDeviceRegistrationID");
                // Device fields are written and saved only when the stored registration ID differs
                // from this device's. Any runtime platform other than "Android" is recorded as
                // "Apple".
                if (deviceTypeId != Settings.MobileDeviceRegistrationId)
                {
                    StaticData.Instance.ActiveUser.SetFieldInformation(Device.RuntimePlatform == "Android" ? "Android" : "Apple", "MobileDeviceType",
                        true);
                    StaticData.Instance.ActiveUser.SetFieldInformation(Settings.MobileDeviceRegistrationId,
                        "MobileDeviceRegistrationID", true);
                    StaticData.Instance.ActiveUser.SetFieldInformation(Settings.DeviceId, "MobileDeviceID");

                    LanneviaConnector.LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(
                        CreateUserSaveRequest(StaticData.Instance.ActiveUser.Fields));
                }

                // Makes sure both tables exist before the inserts that follow.
                Sqlite.SqlDbBase.Instance.CheckTable<UserV2>();
                Sqlite.SqlDbBase.Instance.CheckTable<UserInfo>();
                Sqlite.SqlDbBase.Instance.InsertOrUpdate(StaticData.Instance.ActiveUser);
                Sqlite.SqlDbBase.Instance.InsertOrUpdate(UserInfo.CreateSqlModel(user, avatar, teamResponse.Teams));
                return true;
            }
            catch (Exception ex)
            {
                Display.DisplayMessage(AppResources.LoginError, ex.Message, AppResources.OK);
                return false;
            }
        }

        /// <summary>
        /// Fails with the profile message if there is no stored authenticated user, no cached
        /// UserV2 row, or DatabaseInitialized is false. Fails with the password message only when
        /// the hash does not match.
        /// </summary>
        private bool Offline()
        {
            //check if there is a User for this
            var sqlCon = new Sqlite.SqlPreSetup();
            StaticData.Instance.ActiveAuthenticatedUser =
                sqlCon.GetAuthenticatedUserByUserName(Username, CompanyCode);

            if (StaticData.Instance.ActiveAuthenticatedUser != null)
            {
                ConnectionConfiguration = new Connections().GetConnectionConfiguration();
                // The cached user is matched by UserName alone. SingleOrDefault throws if more
                // than one row has that name.
                StaticData.Instance.ActiveUser = Sqlite.SqlDbBase.Instance.DatabaseConnection.Table<UserV2>()
                    .SingleOrDefault(x => x.UserName == Username);

                // The non-short-circuit & evaluates both sides. Since neither side has side
                // effects, the result is the same as &&.
                if (StaticData.Instance.ActiveAuthenticatedUser.DatabaseInitialized & (StaticData.Instance.ActiveUser != null))
                {
                    // The hash is salted with the DbKey of the stored authenticated user, the same
                    // key used when the online login saved this password. Equal passwords
                    // therefore give equal strings.
                    if (PasswordHash(Password) == StaticData.Instance.ActiveUser.Password) // Password matches 
                    {
                        StaticData.Instance.ActiveServiceInfo = StaticData.Instance.ActiveAuthenticatedUser.ServiceInfo;
                        return true;
                    }

                    Display.DisplayMessage(AppResources.OfflineError, AppResources.OfflinelogonfailedPassword + "...",
                        AppResources.OK);
                    return false;
                }
            }

            Display.DisplayMessage(AppResources.OfflineError, AppResources.OfflinelogonfailedProfile + "...",
                AppResources.OK);
            return false;
        }

        /// <summary>
        /// Clears the token and installs an empty AuthenticatedUsersModel before fetching service
        /// info. Because &amp;&amp; short-circuits, GetUser runs only when the token status is not
        /// Failed.
        /// </summary>
        private bool Online()
        {
            Models.ViewModels.ActivityPopupViewModel.Instance.Progress = AppResources.Authenticating + "...";
            StaticData.Instance.ActiveToken = null;
            StaticData.Instance.ActiveAuthenticatedUser = new AuthenticatedUsersModel();
            StaticData.Instance.ActiveServiceInfo = LanneviaConnector.LanneviaServiceApi.Instance?.ServiceGetServiceInfoV1();
            return LanneviaConnector.LanneviaServiceApi.Instance?.CheckTokenResponse() != ServiceTokenStatus.Failed &&
                   GetUser();
        }

        /// <summary>
        /// Gets or Sets the Authenticated User
        /// </summary>
        private bool SetAuthenticatedUser(string userRecId)
        {
            //check if there is an authenticated user
            var sqlCon = new Sqlite.SqlPreSetup();
            var sd = StaticData.Instance;
            // Reuses the stored record for this username and company. Otherwise it creates one
            // with a random GUID DbKey and a database name built from both parts; for example,
            // "tech1" and "ABC" give "tech1_ABC.db3".
            var authenticatedUser = sqlCon.GetAuthenticatedUserByUserName(Username, CompanyCode);

            if (authenticatedUser == null)
            {
                authenticatedUser = new AuthenticatedUsersModel
                {
                    DbKey = Guid.NewGuid().ToString(),
                    DatabaseName = Username + "_" + CompanyCode + ".db3",
                    UserName = Username,
                    Company = CompanyCode,
                    UserRecId = userRecId,
                    ServiceInfo = StaticData.Instance.ActiveServiceInfo
                };
            }

            // Must be assigned before any PasswordHash call, which reads the DbKey from here. From
            // this point it is non-null, so both returns below yield true.
            sd.ActiveAuthenticatedUser = authenticatedUser;

            //old authenticated user // 
            if (StaticData.Instance.ActiveAuthenticatedUser.Password == PasswordHash(Password) &&
                !string.IsNullOrEmpty(StaticData.Instance.ActiveAuthenticatedUser.Password))
                return StaticData.Instance.ActiveAuthenticatedUser != null;

            // Reached for a new record, an empty stored password or a changed password, and it
            // saves the new hash. When the stored hash already matches, nothing is written.
            StaticData.Instance.ActiveAuthenticatedUser.Password = PasswordHash(Password);
            sqlCon.StoreOrUpdateAuthenticatedUser(StaticData.Instance.ActiveAuthenticatedUser);
            return StaticData.Instance.ActiveAuthenticatedUser != null;
        }
    }
}
