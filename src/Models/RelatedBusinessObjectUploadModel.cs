/*
 * Extends BusinessObjectUploadModel with the parent object's ID, public ID and record ID, plus the
 * relationship ID that ties the upload to that parent.
 */
using iService.Connector.Model;
using Xamarin.Forms;

namespace iService.Models
{
#pragma warning disable 1591
    public class RelatedBusinessObjectUploadModel : BusinessObjectUploadModel
    {
        public string ParentBusObId { get; set; }
        public string ParentBusObPublicId { get; set; }
        public string ParentBusObRecId { get; set; }
        public string RelationshipId { get; set; }
    }
}
