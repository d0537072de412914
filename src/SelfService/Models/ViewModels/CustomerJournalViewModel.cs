/*
 * Displays one saved journal, identified by its type id and record id. The constructor reads the
 * record synchronously into ReadResponse. Each display property reads a named field from that
 * response on every get, and is paired with a localized header text. SubPage chooses the view that
 * matches the journal type's name through reflection.
 */
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models.ViewModels;
using iService.Resources;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerJournalViewModel : ViewModelBase
    {
        private readonly string _busObRecId;
        private readonly string _busObId;
        private ContentView _subPage;
        public CustomerJournalViewModel(string busObId, string busObRecId)
        {
            _busObRecId = busObRecId;
            _busObId = busObId;
            GetJournal();
        }
        public string JournalTypeName => ReadResponse.ReadFieldInformation("JournalTypeName");

        private void GetJournal()
        {
            // The read runs on the calling thread, so the constructor returns only after the API
            // call completes.
            ReadResponse = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectByRecIdV1(_busObId, _busObRecId, false);
        }

        public ContentView SubPage
        {
            get
            {
                // Each read calls the API again and builds a new view. Its type name is the
                // assembly name plus .Views.Journals. plus the Name of the first summary entry.
                // Any exception, such as an empty summary, yields an empty ContentView. If the
                // type does not resolve, the getter returns the last view it built, which is null
                // on the first read.
                try
                {
                    var summary = LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSummaryByIdV1(_busObId, false);
                    var type = Type.GetType(Assembly.GetExecutingAssembly().GetName().Name + ".Views.Journals." + summary[0].Name);
                    if (type != null)
                    {
                        _subPage = (ContentView)Activator.CreateInstance(type, this);
                    }
                }
                catch (Exception)
                {
                    _subPage = new ContentView();
                }
                return _subPage;
            }
        }
        public string DetailsHeader => $"{AppResources.Details}:";
        public string Details => ReadResponse.ReadFieldInformation("Details");
        public string PriorityHeader => $"{AppResources.Priority}:";
        public string Priority => ReadResponse.ReadFieldInformation("Priority");
        public string RequestTypeHeader => $"{AppResources.RequestType}:";
        public string RequestType => ReadResponse.ReadFieldInformation("RequestType");
        public string ChatConversationHeader => $"{AppResources.ChatConversation}:";
        public string ChatConversation => ReadResponse.ReadFieldInformation("ChatConversation");
        public string ChatEventDetailsHeader => ReadResponse.ReadFieldInformation("ChatEventDetailsHeader");
        public string ChatEventDetails => ReadResponse.ReadFieldInformation("ChatEventDetails");
    }
}
