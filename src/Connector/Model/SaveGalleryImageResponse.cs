namespace iService.Connector.Model
{
    /// <summary>
    /// The answer to an image save: the name the image is stored under.
    /// </summary>
    public class SaveGalleryImageResponse
    {
        public string Name { get; set; }
        public bool? HasError { get; set; }
    }
}
