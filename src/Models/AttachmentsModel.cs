/*
 * Stores an attachment as an SQLite row whose Id the database assigns on insert. BusObId and
 * BusObRecId tie it to a record, and Offset and TotalSize sit beside the Body bytes.
 */
namespace iService.Models
{
    /// <summary>
    /// Used in addition to support Android Implementation
    /// </summary>
    public class AttachmentsModel
    {
        [SQLite.PrimaryKey,SQLite.AutoIncrement]
        public int Id { get; set; }
        public byte[] Body { get; set; }
        public string BusObId { get; set; }
        public string BusObRecId { get; set; }
        public string FileName { get; set; }
        public int Offset { get; set; }
        public int TotalSize { get; set; }
        public string AttachmentId { get; set; }
        public string DisplayText { get; set; }
    }
}
