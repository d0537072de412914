using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Gallery images (avatars).
    /// </summary>
    public class LanneviaCoreApi : LanneviaApiBase
    {
        private static LanneviaCoreApi _instance;

        public static LanneviaCoreApi Instance
        {
            get => _instance ?? (_instance = new LanneviaCoreApi());
            set => _instance = value;
        }

        /// <summary>
        /// The bytes of the image stored under this name (the value of an Avatar field).
        /// </summary>
        public byte[] CoreGetGalleryImageV1(string name, int? width = null, int? height = null, bool displayError = false)
        {
            return Call(api => api.GetBytes("api/V1/getgalleryimage/name/" + Segment(name) + Query(("width", width), ("height", height))), displayError);
        }

        /// <summary>
        /// The gallery folder tree of a scope, such as Global.
        /// </summary>
        public ManagerData CoreGetGalleryImagesScopeV1(string scope, bool links, bool displayError = false)
        {
            return Call(api => api.Get<ManagerData>("api/V1/getgalleryimages/scope/" + Segment(scope) + Query(("links", links))), displayError);
        }

        public SaveGalleryImageResponse CoreSaveGalleryImageV1(SaveGalleryImageRequest request, bool displayError = false)
        {
            return Call(api => api.Post<SaveGalleryImageResponse>("api/V1/savegalleryimage", request), displayError);
        }
    }
}
