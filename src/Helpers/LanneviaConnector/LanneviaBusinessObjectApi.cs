/*
 * Wraps the business-object routes of the server. Each method builds a route with its ids escaped
 * by Segment, adds any optional Query values, and runs one GET or POST through Call, which
 * attaches the current token. Every method returns null when the call fails, showing the error
 * only when displayError is set. The class is reached through the lazily created Instance.
 */
using System.Collections.Generic;
using System.Linq;
using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Business objects: summaries, schemas, templates, records, saves and attachments.
    /// </summary>
    public class LanneviaBusinessObjectApi : LanneviaApiBase
    {
        private static LanneviaBusinessObjectApi _instance;

        /// <summary>
        /// Built on first read; the setter can put another instance in its place.
        /// </summary>
        public static LanneviaBusinessObjectApi Instance
        {
            get => _instance ?? (_instance = new LanneviaBusinessObjectApi());
            set => _instance = value;
        }

        /// <summary>
        /// Builds a request by business object id alone, with no field ids or names.
        /// </summary>
        public static TemplateRequest CreateTemplateRequest(string busObId, bool includeAll, bool includeRequired)
        {
            return new TemplateRequest(busObId, includeAll: includeAll, includeRequired: includeRequired);
        }

        /// <summary>
        /// The business object of this name, or null.
        /// </summary>
        public Summary BusinessObjectGetBusinessObjectSummaryByNameV1(string busobname, bool displayError = false)
        {
            // Null both when the call fails and when the server returns an empty list; of several
            // matches, only the first is kept.
            return Call(api => api.Get<List<Summary>>("api/V1/getbusinessobjectsummary/busobname/" + Segment(busobname)), displayError)?.FirstOrDefault();
        }

        public List<Summary> BusinessObjectGetBusinessObjectSummaryByIdV1(string busobid, bool displayError = false)
        {
            return Call(api => api.Get<List<Summary>>("api/V1/getbusinessobjectsummary/busobid/" + Segment(busobid)), displayError);
        }

        public SchemaResponse BusinessObjectGetBusinessObjectSchemaV1(string busObId, bool includeRelationships = false, bool displayError = false)
        {
            // includeRelationships is a non-null bool, so the route always ends in
            // "?includerelationships=true" or "?includerelationships=false".
            return Call(api => api.Get<SchemaResponse>("api/V1/getbusinessobjectschema/busobid/" + Segment(busObId) + Query(("includerelationships", includeRelationships))), displayError);
        }

        /// <summary>
        /// One record with all its fields.
        /// </summary>
        public ReadResponse BusinessObjectGetBusinessObjectByRecIdV1(string busObId, string busObRecId, bool displayError = false)
        {
            // Both ids are escaped separately, so a slash or space in either stays inside its own
            // segment.
            return Call(api => api.Get<ReadResponse>($"api/V1/getbusinessobject/busobid/{Segment(busObId)}/busobrecid/{Segment(busObRecId)}"), displayError);
        }

        public BatchReadResponse BusinessObjectGetBusinessObjectBatchV1(BatchReadRequest request, bool displayError = false)
        {
            return Call(api => api.Post<BatchReadResponse>("api/V1/getbusinessobjectbatch", request), displayError);
        }

        public TemplateResponse BusinessObjectGetBusinessObjectTemplateV1(TemplateRequest request, bool displayError = false)
        {
            return Call(api => api.Post<TemplateResponse>("api/V1/getbusinessobjecttemplate", request), displayError);
        }

        public SaveResponse BusinessObjectSaveBusinessObjectV1(SaveRequest request, bool displayError = false)
        {
            return Call(api => api.Post<SaveResponse>("api/V1/savebusinessobject", request), displayError);
        }

        public RelatedSaveResponse BusinessObjectSaveRelatedBusinessObjectV1(RelatedSaveRequest request, bool displayError = false)
        {
            return Call(api => api.Post<RelatedSaveResponse>("api/V1/saverelatedbusinessobject", request), displayError);
        }

        /// <summary>
        /// Stores body (the part of the file from offset on) as an attachment of the record and
        /// returns the attachment id.
        /// </summary>
        public string BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(byte[] body, string fileName, string busObId, string busObRecId, long offset, long totalSize, string attachmentId = null, string displayText = null, bool displayError = false)
        {
            // offset and totalSize go in as plain numbers; attachmentid and displaytext are
            // appended only when set. With both null there is no query string, and a displayText
            // of "My file" gives "?displaytext=My%20file".
            var path = $"api/V1/uploadbusinessobjectattachment/filename/{Segment(fileName)}/busobid/{Segment(busObId)}/busobrecid/{Segment(busObRecId)}/offset/{offset}/totalsize/{totalSize}"
                       + Query(("attachmentid", attachmentId), ("displaytext", displayText));
            // The route is built once, outside the call, and body is sent as raw bytes.
            return Call(api => api.PostBytes(path, body), displayError);
        }

        public byte[] BusinessObjectGetBusinessObjectAttachmentByAttachmentIdV1(string attachmentId, string busObId, string busObRecId, bool displayError = false)
        {
            // Returns the raw bytes of the stored attachment.
            return Call(api => api.GetBytes($"api/V1/getbusinessobjectattachment/attachmentid/{Segment(attachmentId)}/busobid/{Segment(busObId)}/busobrecid/{Segment(busObRecId)}"), displayError);
        }

        public AttachmentsResponse BusinessObjectGetBusinessObjectAttachmentsV1(AttachmentsRequest request, bool displayError = false)
        {
            return Call(api => api.Post<AttachmentsResponse>("api/V1/getbusinessobjectattachments", request), displayError);
        }
    }
}
