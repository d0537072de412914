/*
 * Backs the detail popup for one journal. The constructor loads the journal's cached
 * related-business row by record id, and its fields are exposed to bindings. SubPage picks a
 * type-specific view from Views.Journals by the name of the journal's group and builds it around
 * this view model, so that view binds to the same field properties.
 */
using System;
using System.Linq;
using System.Reflection;
using SQLite;
using Xamarin.Forms;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Resources;
using iService.Views.Journals;

namespace iService.Models.ViewModels
{
    public class JournalViewModel : ViewModelBase
    {
        private readonly string _busObRecId;
        private RelatedBusinessResponse _relatedBusinessResponse;
        private ContentView _subPage;

        public JournalViewModel(string busObRecId)
        {
             _busObRecId = busObRecId;
            GetJournal();
        }

        public string JournalTypeName => _relatedBusinessResponse.ReadFieldInformation("JournalTypeName");

        private void GetJournal()
        {
            // SingleOrDefault leaves the row null when no cached row has this record id; the field
            // properties then dereference null, while SubPage falls back to an empty view.
            _relatedBusinessResponse = SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().
                SingleOrDefault(x => x.BusObRecId == _busObRecId);
        }

        public ContentView SubPage
        {
            get
            {
                try
                {
                    var summaryGroups = SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                        .SingleOrDefault(x => x.Name == "Journal");

                    // The name is the assembly name plus ".Views.Journals." plus the Name of the
                    // group summary whose BusObId matches this journal; a missing summary or group
                    // yields a name ending in the namespace, which resolves to no type.
                    var type = Type.GetType($"{Assembly.GetExecutingAssembly().GetName().Name}.Views.Journals.{summaryGroups?.GroupSummaries.SingleOrDefault(x => x.BusObId == _relatedBusinessResponse.BusObId)?.Name}");

                    // When no type is found, the value from a previous read is returned, which is
                    // null on the first read.
                    if (type != null)
                        _subPage = (ContentView)Activator.CreateInstance(type, this);
                }
                catch (Exception)
                {
                    // Any failure in the lookup or in construction, including a view with no
                    // constructor taking this view model, yields an empty view.
                    _subPage = new ContentView();
                }

                return _subPage;
            }
        }

        public string DetailsHeader => AppResources.Details + ":";

        public string Details => _relatedBusinessResponse.ReadFieldInformation("Details");

        public string PriorityHeader => AppResources.Priority + ":";

        public string Priority => _relatedBusinessResponse.ReadFieldInformation("Priority");

        public string RequestTypeHeader => AppResources.RequestType + ":";

        public string RequestType => _relatedBusinessResponse.ReadFieldInformation("RequestType");

        public string ChatConversationHeader => AppResources.ChatConversation + ":";

        public string ChatConversation => _relatedBusinessResponse.ReadFieldInformation("ChatConversation");

        /// <summary>
        /// Unlike the other headers, this one is read from the record rather than from resources.
        /// </summary>
        public string ChatEventDetailsHeader =>
            _relatedBusinessResponse.ReadFieldInformation("ChatEventDetailsHeader");

        public string ChatEventDetails => _relatedBusinessResponse.ReadFieldInformation("ChatEventDetails");
    }
}
