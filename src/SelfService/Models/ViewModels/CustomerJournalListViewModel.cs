/*
 * Loads the journal entries attached to one parent record, lets the user filter them, and opens
 * popups to view one entry or add a new one. The constructor schedules GetJournals on the main
 * thread. GetJournals looks up the Journal type and its schema, searches for journals whose
 * ParentRecID equals the parent's record id, reads each hit in full and turns it into a
 * JournalListModel. The full result stays in _journals, while ItemsListView holds what the list
 * shows: either the whole set or the matches from Search. NewJournal and GetJournals are linked by
 * the NewJournalCompleted message, which the request popup sends when its save ends.
 */
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Models;
using iService.Models.ViewCells;
using iService.Models.ViewModels;
using iService.Resources;
using iService.SelfService.Views.Journals;
using iService.Views.Journals;
using iService.Views.Popup;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace iService.SelfService.Models.ViewModels
{
    public class CustomerJournalListViewModel : ViewModelBase
    {
        /// <summary>
        /// _itemsListView is the list the view shows. _journals keeps the last full download, which
        /// Search filters and later restores.
        /// </summary>
        private List<JournalListModel> _itemsListView;
        private bool _searching;
        private List<JournalListModel> _journals;
        /// <summary>
        /// The schema is fetched on the first load and reused on later reloads, because GetJournals
        /// only asks for it while this field is null.
        /// </summary>
        private SchemaResponse _schema;

        /// <summary>
        /// Holds the open new-journal popup so the message handler can remove that same page after
        /// the reload.
        /// </summary>
        private iService.Views.Journals.Journals _page;
        public CustomerJournalListViewModel(ReadResponse readResponse, string journalsRelationshipName)
        {
            ReadResponse = readResponse;
            JournalsRelationshipName = journalsRelationshipName;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetJournals();
            });
        }

        public List<JournalListModel> ItemsListView
        {
            get => _itemsListView;
            set
            {
                _itemsListView = value;
                OnPropertyChanged(nameof(ItemsListView));
            }
        }
        public ICommand ItemTapped => new Command<JournalListModel>(OnItemTapped);

        public ICommand NewJournal => new Command(async () => 
        {
            // The request view model gets the parent's type id and record id and the relationship
            // name. It matches the name against the relationship display names in the parent's
            // schema.
            _page = new iService.Views.Journals.Journals(new CustomerJournalRequestViewModel(ReadResponse.BusObId, ReadResponse.BusObRecId, JournalsRelationshipName));
            // The subscription is removed after the first message, and any left by a popup closed
            // without saving goes before the new one, so each tap on "new" registers once and
            // refreshes once; the list reloads before the request popup is closed.
            MessagingCenter.Unsubscribe<Message>(this, "NewJournalCompleted");
            MessagingCenter.Subscribe<Message>(this, "NewJournalCompleted", async e =>
            {
                await GetJournals();
                MessagingCenter.Unsubscribe<Message>(this, "NewJournalCompleted");
                
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.RemovePageAsync(_page);
                });
            });
            await PopupNavigation.Instance.PushAsync(_page);
        });

        private static async void OnItemTapped(JournalListModel mainScreenItemModel)
        {
            var journalRecId = mainScreenItemModel.BusObRecId;
            var journalBusObId = mainScreenItemModel.BusObId;

            // A row without a record id cannot be read, so the tap does nothing.
            if (string.IsNullOrEmpty(journalRecId))
            {
                return;
            }

            // CustomerJournalViewModel reads the record synchronously in its constructor, so that
            // read finishes before the popup is pushed.
            await PopupNavigation.Instance
                .PushAsync(new iService.Views.Journals.Journals(new CustomerJournalViewModel(journalBusObId, journalRecId))).ConfigureAwait(false);
        }

        private async Task GetJournals()
        {
            ActivityPopup page = new ActivityPopup();
            // _journals is replaced with an empty list before the download starts. If any lookup
            // below returns null, Search then works on an empty set while ItemsListView keeps its
            // previous contents.
            var journalList = _journals = new List<JournalListModel>();
            await PopupNavigation.Instance.PushAsync(page);
            ActivityPopupViewModel.Instance.Message = $"{AppResources.Downloading} Journals";
            try
            {
                using (var tokenSource = new CancellationTokenSource())
                {
                    // The lookups are blocking API calls, so they run on a background task while
                    // the activity popup is shown.
                    var task = Task.Factory.StartNew(() =>
                    {
                        var summary = LanneviaBusinessObjectApi.Instance
                            .BusinessObjectGetBusinessObjectSummaryByNameV1("Journal", false);
                        if (summary == null)
                        {
                            return;
                        }

                        _schema = _schema ?? LanneviaBusinessObjectApi.Instance.BusinessObjectGetBusinessObjectSchemaV1(summary.BusObId, true, false);
                        if (_schema == null)
                        {
                            return;
                        }

                        // The filter keeps only journals whose ParentRecID field equals the parent
                        // record's id. The field id comes from the Journal schema; if no field has
                        // that name, FieldId is null.
                        var filterInfo = new FilterInfo()
                        {
                            FieldId = _schema?.FieldDefinitions.SingleOrDefault(x =>
                                    x.Name == "ParentRecID")
                                ?.FieldId,
                            Operator = "eq",
                            Value = ReadResponse.BusObRecId
                        };

                        // Each hit is read again in full below. PageSize limits one load to 500
                        // journals.
                        var request = new SearchResultsRequest
                        {
                            IncludeAllFields = false,
                            Filters = new List<FilterInfo>
                            {
                                filterInfo
                            },
                            BusObId = _schema?.BusObId,
                            PageSize = 500,
                        };

                        var results = LanneviaSearchesApi.Instance.SearchesGetSearchResultsAdHocV1(request, true);
                        if (results == null)
                        {
                            return;
                        }

                        // Each search hit costs one more read call. Reads that return null are
                        // dropped and the rest are mapped by CreateJournalModel, so 3 hits with
                        // one null read give 2 rows.
                        journalList.AddRange(results.BusinessObjects
                            .Select(businessObject => LanneviaBusinessObjectApi.Instance
                                .BusinessObjectGetBusinessObjectByRecIdV1(businessObject.BusObId, businessObject.BusObRecId, false))
                            .Where(readResponse => readResponse != null)
                            .Select(readResponse => CreateJournalModel(readResponse)));

                        // The shown list is replaced only when the whole chain succeeds. It is set
                        // to the same list instance that _journals holds.
                        ItemsListView = _journals = journalList;
                    }, tokenSource.Token);

                    if (await Task.WhenAny(task) != task)
                    {
                        tokenSource.Cancel();
                        task.Wait(tokenSource.Token);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors raised in this method are shown as a message, and the finally block
                // removes the activity popup whether or not an error was shown.
                Display.DisplayMessage("Journals Error", e.Message, "OK");
            }
            finally
            {
                await PopupNavigation.Instance.RemovePageAsync(page).ConfigureAwait(false);
            }
        }

        // Prepare journal item
        private static JournalListModel CreateJournalModel(ReadResponse readResponse)
        {
            // CreatedDateTime is parsed twice with the service's culture: once for the date,
            // formatted as dd/MM/yyyy, and once for the time, formatted as HH:mm. In the date
            // format, "/" becomes the current culture's date separator. A missing or unparsable
            // value falls back to the default DateTime's date and to 00:00.
            var journalItem = new JournalListModel
            {
                BusObRecId = readResponse.BusObRecId,
                BusObId = readResponse.BusObId,
                Date = DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind,
                    out DateTime dateTimeDate)
                    ? dateTimeDate.ToString("dd/MM/yyyy")
                    : default(DateTime).ToString("dd/MM/yyyy"),
                Time = DateTime.TryParse(readResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind,
                    out DateTime dateTimeTime)
                    ? dateTimeTime.ToString("HH:mm")
                    : default(DateTime).ToString("HH:mm"),
                Details = readResponse.ReadFieldInformation("Details"),
                CreatedBy = readResponse.ReadFieldInformation("CreatedBy"),
                JournalType = readResponse.ReadFieldInformation("JournalTypeName"),
            };
            return journalItem;
        }

        /// <summary>
        /// Matches SearchText case-insensitively as a substring on a background task. It checks the
        /// journal type, creator, date text, time text and details, in that order. A row that
        /// matches several fields is added once per field, and Distinct later keeps only its first
        /// position. Results are therefore grouped by the first field that matched.
        /// </summary>
        public ICommand Search => new Command(async () =>
        {
            var newList = new List<JournalListModel>();

            try
            {
                Searching = true;
                using (var tokenSource = new CancellationTokenSource())
                {
                    var task = Task.Run(() =>
                    {
                        // With empty text, newList stays empty and the finally block shows the
                        // full _journals list instead.
                        if (string.IsNullOrEmpty(SearchText))
                        {
                            return;
                        }
                        
                        newList.AddRange(_journals.FindAll(x => !string.IsNullOrEmpty(x.JournalType) && x.JournalType.ToLower().Contains(SearchText.ToLower())).ToList());
                        newList.AddRange(_journals.FindAll(x => !string.IsNullOrEmpty(x.CreatedBy)&& x.CreatedBy.ToLower().Contains(SearchText.ToLower())).ToList());
                        newList.AddRange(_journals.FindAll(x => !string.IsNullOrEmpty(x.Date)&& x.Date.ToLower().Contains(SearchText.ToLower())).ToList());
                        newList.AddRange(_journals.FindAll(x => !string.IsNullOrEmpty(x.Time)&& x.Time.ToLower().Contains(SearchText.ToLower())).ToList());
                        newList.AddRange(_journals.FindAll(x => !string.IsNullOrEmpty(x.Details)&& x.Details.ToLower().Contains(SearchText.ToLower())).ToList());

                    }, tokenSource.Token);

                    if (await Task.WhenAny(task).ConfigureAwait(false) != task)
                    {
                        tokenSource.Cancel();

                        task.Wait(tokenSource.Token);
                    }
                }
            }
            catch (Exception e)
            {
                Display.DisplayMessage(AppResources.LoginError, e.Message, AppResources.OK);
            }
            finally
            {
                Searching = false;
                // The list is reassigned in finally so the view updates even after an error. For
                // example, a journal that matches by type and by details appears twice in newList,
                // and Distinct leaves one copy.
                ItemsListView = string.IsNullOrEmpty(SearchText) ? _journals : newList.Distinct().ToList();
            }
        });
        /// <summary>
        /// Plain auto-property with no change notice. Search reads it at the moment the command
        /// runs.
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// Set true while Search runs and false when it ends; every set raises a change notice.
        /// </summary>
        public bool Searching
        {
            get => _searching;
            set
            {
                _searching = value;
                OnPropertyChanged(nameof(Searching));
            }
        }
    }
}
