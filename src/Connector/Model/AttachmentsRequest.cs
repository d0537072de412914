using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// Asks for the attachments of a record, of the given kinds.
    /// </summary>
    public class AttachmentsRequest
    {
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public List<AttachmentTypeEnum> AttachmentTypes { get; set; }
        public List<TypeEnum> Types { get; set; }
    }
}
