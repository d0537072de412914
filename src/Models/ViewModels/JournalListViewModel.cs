/*
 * Lists the journal records linked to one business object, reads them from the local SQLite cache,
 * and lets the user search, open or add journals. GetJournals runs at construction and again after
 * a new journal is saved. It resolves the journal summary group and the relationship id, builds
 * list models from cached related rows on a worker task, and publishes the result to both
 * ItemsListView, which the view shows, and _journals, the unfiltered source for searching. Search
 * filters _journals into ItemsListView, ItemTapped opens a detail popup, and NewJournal opens an
 * entry popup that needs the relationship id resolved by an earlier load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using iService.Connector.Model;
using iService.Helpers.Sqlite;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views;
using iService.Views.Journals;
using iService.Views.Popup;

namespace iService.Models.ViewModels
{
    public sealed class JournalListViewModel : ViewModelBase
    {
        private List<JournalListModel> _itemsListView;
        /// <summary>
        /// Relationship id found by display name in the cached schema; GetJournals resolves it once
        /// and then reuses it, and it stays null while the lookup fails.
        /// </summary>
        private string _relationshipId;
        private bool _searching;
        /// <summary>
        /// Full unfiltered result of the last load; Search filters it and shows it again when the
        /// search text is empty.
        /// </summary>
        private List<JournalListModel> _journals;

        public JournalListViewModel(ReadResponse readResponse, string journalsRelationshipName)
        {
            ReadResponse = readResponse;
            JournalsRelationshipName = journalsRelationshipName;
            // GetJournals is async void, so the constructor returns before any journals are
            // loaded.
            GetJournals();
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
                // If GetJournals has not yet resolved the relationship id, or the schema has no
                // matching relationship, the command does nothing.
                if (string.IsNullOrEmpty(_relationshipId))
                    return;

                var page = new NewJournalNote(new NewJournalNoteViewModel(ReadResponse.BusObRecId,
                    ReadResponse.BusObId, _relationshipId));

                // This subscription is one-shot. It unsubscribes itself after the first
                // completion. If the popup is closed without sending the message, the handler
                // stays registered until the next open removes it, so repeated opens don't pile
                // up handlers.
                MessagingCenter.Unsubscribe<Message>(this, "NewJournalCompleted");
                MessagingCenter.Subscribe<Message>(this, "NewJournalCompleted", async e =>
                    {
                        GetJournals();
                        MessagingCenter.Unsubscribe<Message>(this, "NewJournalCompleted");
                        await PopupNavigation.Instance.RemovePageAsync(page);
                    });
                
                await PopupNavigation.Instance.PushAsync(page);
            });

        /// <summary>
        /// Rows without a record id are ignored; otherwise a Journals popup opens, and its view
        /// model loads that record from the cache by id.
        /// </summary>
        private static async void OnItemTapped(JournalListModel mainScreenItemModel)
        {
            var busObRecId = mainScreenItemModel.BusObRecId;

            if (string.IsNullOrEmpty(busObRecId))
                return;

            await PopupNavigation.Instance.PushAsync(new Journals(new JournalViewModel(busObRecId)))
                .ConfigureAwait(false);
        }

        private async void GetJournals()
        {
            // Loading starts 200 ms after the call, behind an activity popup that the finally
            // block removes.
            await Task.Delay(200);
            var journalList = new List<JournalListModel>();
            var page = new ActivityPopup();
            try
            {
                await PopupNavigation.Instance.PushAsync(page);
                ActivityPopupViewModel.Instance.Message = AppResources.Downloading + " " + "Journals";
                using (var tokenSource = new CancellationTokenSource())
                {
                    Task workerTask = Task.Run(() =>
                    {
                        // SingleOrDefault returns null when no summary named "Journal" is cached
                        // and throws when more than one is.
                        var summaryGroups = SqlDbBase.Instance.DatabaseConnection.Table<Summary>()
                            .SingleOrDefault(x => x.Name == "Journal");

                        if (string.IsNullOrEmpty(_relationshipId))
                        {
                            // Each ?. step yields null when the schema or the named relationship
                            // is missing, which leaves _relationshipId null, so a later load tries
                            // the lookup again.
                            _relationshipId = SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>()
                                .SingleOrDefault(x => x.BusObId == ReadResponse.BusObId)?.Relationships
                                .SingleOrDefault(x => x.DisplayName == JournalsRelationshipName)
                                ?.RelationshipId;
                        }

                        // With no journal summary the list stays empty, and the finally block
                        // still publishes it.
                        if (summaryGroups == null)
                            return;

                        // Each group summary names one business object type; cached related rows
                        // of that type whose parent is the current record become list models, so
                        // the list holds journals of all grouped types in group order.
                        foreach (var journals in summaryGroups.GroupSummaries
                            .Select(summaryGroup => SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessResponse>().Where(x =>
                                                x.ParentBusObRecId == ReadResponse.BusObRecId &&
                                                x.BusObId == summaryGroup.BusObId)).Where(journals => journals != null))
                        {
                            journalList.AddRange(journals.Select(CreateJournalModel));
                        }
                    }, tokenSource.Token);

                    // WhenAny over a single task completes when that task completes and returns
                    // it, so this returns once the worker has finished.
                    if (await Task.WhenAny(new[] { workerTask }) == workerTask) return;

                    tokenSource.Cancel();
                    workerTask.Wait(tokenSource.Token);
                }
            }

            catch (Exception error)
            {
                Helpers.Display.DisplayMessage("Journals Error", error.Message, "OK");
            }
            finally
            {
                // This runs on success, error or early return, so the list is replaced with
                // whatever was collected, possibly nothing, and the activity popup is removed.
                ItemsListView = _journals = journalList;
                await PopupNavigation.Instance.RemovePageAsync(page);
            }
        }

        /// <summary>
        /// CreatedDateTime is parsed twice with the service culture. An unparsable value shows
        /// DateTime's default, "01/01/0001" and "00:00".
        /// </summary>
        private static JournalListModel CreateJournalModel(RelatedBusinessResponse relatedBusinessResponse)
        {
            // Date and Time are stored as formatted strings, and Search matches against these
            // strings, so searching "14:" finds journals created between 14:00 and 14:59.
            var model = new JournalListModel
            {
                BusObRecId = relatedBusinessResponse.BusObRecId,
                BusObId = relatedBusinessResponse.BusObId,
                Date = DateTime.TryParse(
                    relatedBusinessResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind,
                    out var date)
                    ? date.ToString("dd/MM/yyyy")
                    : new DateTime().ToString("dd/MM/yyyy"), 
                Time = DateTime.TryParse(
                    relatedBusinessResponse.ReadFieldInformation("CreatedDateTime"),
                    CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                    DateTimeStyles.RoundtripKind,
                    out var dateTime)
                    ? dateTime.ToString("HH:mm")
                    : new DateTime().ToString("HH:mm"),
                Details = relatedBusinessResponse.ReadFieldInformation("Details"),
                CreatedBy = relatedBusinessResponse.ReadFieldInformation("CreatedBy"),
                JournalType = relatedBusinessResponse.ReadFieldInformation("JournalTypeName"),
            };

            return model;
        }

        /// <summary>
        /// Plain auto-property with no change notification; only the Search command reads it.
        /// </summary>
        public string SearchText { get; set; }

        public ICommand Search => new Command(async () =>
        {
            var newList = new List<JournalListModel>();
            try
            {
                Searching = true;
                using (var tokenSource = new CancellationTokenSource())
                {
                    var workerTask = Task.Run(() =>
                    {
                        // Empty text leaves newList empty, and the finally block then shows the
                        // full _journals list.
                        if (string.IsNullOrEmpty(SearchText))
                            return;

                        // Each of the five fields is matched as a case-insensitive substring, one
                        // pass per field, so a journal matching in both CreatedBy and Details is
                        // added twice, first in the CreatedBy pass.
                        newList.AddRange(_journals
                            .FindAll(x => !string.IsNullOrEmpty(x.JournalType) &&
                                          x.JournalType.ToLower().Contains(SearchText.ToLower())).ToList());

                        newList.AddRange(_journals
                            .FindAll(x => !string.IsNullOrEmpty(x.CreatedBy) &&
                                          x.CreatedBy.ToLower().Contains(SearchText.ToLower())).ToList());

                        newList.AddRange(_journals
                            .FindAll(x => !string.IsNullOrEmpty(x.Date) &&
                                          x.Date.ToLower().Contains(SearchText.ToLower())).ToList());

                        newList.AddRange(_journals
                            .FindAll(x => !string.IsNullOrEmpty(x.Time) &&
                                          x.Time.ToLower().Contains(SearchText.ToLower())).ToList());

                        newList.AddRange(_journals
                            .FindAll(x => !string.IsNullOrEmpty(x.Details) &&
                                          x.Details.ToLower().Contains(SearchText.ToLower())).ToList());
                    }, tokenSource.Token);

                    if (await Task.WhenAny(new[] { workerTask }).ConfigureAwait(false) == workerTask)
                        return;

                    tokenSource.Cancel();
                    workerTask.Wait(tokenSource.Token);
                }
            }
            catch (Exception error)
            {
                Helpers.Display.DisplayMessage(AppResources.LoginError, error.Message, AppResources.OK);
            }
            finally
            {
                Searching = false;
                // Distinct keeps the first occurrence of each journal, so the journal in that
                // example appears once, at its CreatedBy position.
                ItemsListView = string.IsNullOrEmpty(SearchText) ? _journals : newList.Distinct().ToList();
            }
        });

        /// <summary>
        /// True while a search runs, so the view can show progress.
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
