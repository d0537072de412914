using System.Linq;
using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Staff users: reading one by login and saving one with its UserInfo record.
    /// </summary>
    public class LanneviaUsersApi : LanneviaApiBase
    {
        private static LanneviaUsersApi _instance;

        public static LanneviaUsersApi Instance
        {
            get => _instance ?? (_instance = new LanneviaUsersApi());
            set => _instance = value;
        }

        /// <summary>
        /// A save of the user's changed (Dirty) UserInfo fields, and of the password when one is
        /// given.
        /// </summary>
        public static UserSaveV2Request CreateUserSaveV2Request(UserV2 user, string busObId, string password)
        {
            return new UserSaveV2Request
            {
                BusObId = busObId,
                BusObRecId = user.RecordId,
                LoginId = user.UserName,
                Password = password,
                UserInfoFields = user.Fields.Where(x => x.Dirty == true).ToList()
            };
        }

        /// <summary>
        /// Puts the stored image's name into the user's Avatar field and returns the save of the
        /// user's changed UserInfo fields.
        /// </summary>
        public static SaveRequest CreateUserSaveRequest(SaveGalleryImageResponse saveGalleryImageResponse, UserV2 user)
        {
            user.SetFieldInformation(saveGalleryImageResponse.Name, "Avatar");
            return new SaveRequest
            {
                BusObId = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByNameV1("UserInfo")?.BusObId,
                BusObRecId = user.RecordId,
                Fields = user.Fields.Where(x => x.Dirty == true).ToList(),
                Persist = true
            };
        }

        public UserV2 UsersGetUserByLoginIdV3(string loginId, bool displayError = false)
        {
            return Call(api => api.Get<UserV2>("api/V3/getuserbyloginid" + Query(("loginid", loginId), ("loginidtype", "Internal"))), displayError);
        }

        public UserSaveV2Response UsersSaveUserV2(UserSaveV2Request request, bool displayError = false)
        {
            return Call(api => api.Post<UserSaveV2Response>("api/V2/saveuser", request), displayError);
        }
    }
}
