using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// The attachments of a record.
    /// </summary>
    public class AttachmentsResponse
    {
        public List<Attachment> Attachments { get; set; }
    }
}
