namespace iService.Connector.Model
{
    /// <summary>
    /// Stores an image in the gallery folder whose id is Folder.
    /// </summary>
    public class SaveGalleryImageRequest
    {
        public enum ImageTypeEnum
        {
            ProfilePicture
        }

        public string Name { get; set; }
        public string Folder { get; set; }
        public string Description { get; set; }
        public ImageTypeEnum? ImageType { get; set; }
        public string Base64EncodedImageData { get; set; }
    }
}
