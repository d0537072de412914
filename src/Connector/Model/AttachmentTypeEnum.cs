namespace iService.Connector.Model
{
    /// <summary>
    /// Kinds of attachment to list.
    /// </summary>
    public enum AttachmentTypeEnum
    {
        Image,
        Email,
        File
    }
}
