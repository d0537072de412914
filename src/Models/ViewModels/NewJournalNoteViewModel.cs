/*
 * Creates a journal note record in memory, fills it in and uploads it as a child of a given parent
 * record. The constructor calls SetJournal, which reads the journal-note template from the local
 * SQLite store, creates the upload model with a new GUID and prefills owner and creator from the
 * active user. Every property reads or writes a named field of that one model. The priority and
 * quick-journal commands open list popups and get the user's pick back over a MessagingCenter
 * channel keyed by a fresh GUID. Save checks that Priority and Details are filled, uploads the
 * record, then broadcasts "NewJournalCompleted".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using iService.Helpers;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Lookup;
using iService.Models.ViewCells;
using iService.Resources;
using iService.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace iService.Models.ViewModels
{
    public class NewJournalNoteViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the only store for the note's fields, which are keyed by name. While it is null,
        /// every getter returns null (or its placeholder) and every setter does nothing.
        /// </summary>
        private RelatedBusinessObjectUploadModel _relatedBusinessObjectUploadModel;

        /// <summary>
        /// The parent ids and relationship id are set after SetJournal because SetJournal replaces
        /// the model. If SetJournal failed before creating the model, the model stays null and
        /// these ids are never stored.
        /// </summary>
        public NewJournalNoteViewModel(string parentBusObRecId, string parentBusObId, string relationshipId)
        {
            SetJournal();

            if (_relatedBusinessObjectUploadModel == null)
                return;

            _relatedBusinessObjectUploadModel.RelationshipId = relationshipId;
            _relatedBusinessObjectUploadModel.ParentBusObRecId = parentBusObRecId;
            _relatedBusinessObjectUploadModel.ParentBusObId = parentBusObId;
        }
        #region Properties
        /// <summary>
        /// Plain pass-through properties like this one raise no change notification, so the view
        /// only sees their values as they were when it bound.
        /// </summary>
        public string JournalTypeID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("JournalTypeID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "JournalTypeID");
        }

        public string JournalTypeName
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("JournalTypeName");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "JournalTypeName");
        }

        public string OwnedByTeam
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("OwnedByTeam");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "OwnedByTeam");
        }

        public string OwnedByTeamID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("OwnedByTeamID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "OwnedByTeamID");
        }

        public string OwnedBy
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("OwnedBy");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "OwnedBy");
        }

        public string OwnedByID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("OwnedByID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "OwnedByID");
        }

        public string ParentTypeID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("ParentTypeID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "ParentTypeID");
        }

        public string ParentRecID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("ParentRecID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "ParentRecID");
        }

        /// <summary>
        /// This raises a change notification because OpenQuickJournal assigns it after the page is
        /// already showing.
        /// </summary>
        public string Details
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("Details");
            set
            {
                _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "Details");
                OnPropertyChanged(nameof(Details));
            } 
        }
        public string Priority
        {
            // An empty field shows the prompt text. For example, an unset field reads "Select
            // Priority", and after "High" is picked it reads "High". The stored field itself stays
            // empty until a pick is made.
            get => string.IsNullOrEmpty(_relatedBusinessObjectUploadModel?.ReadFieldInformation("Priority")) ?  "Select Priority" : _relatedBusinessObjectUploadModel?.ReadFieldInformation("Priority");
            set
            {
                _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "Priority");
                OnPropertyChanged(nameof(Priority));
            }
        }
        public bool ShowInSelfService
        {
            // An empty field means false. Otherwise bool.Parse reads the "True" or "False" that
            // the setter writes with value.ToString(). Any other stored text throws.
            get => string.IsNullOrEmpty(_relatedBusinessObjectUploadModel?.ReadFieldInformation("ShowInSelfService")) ? false : bool.Parse(_relatedBusinessObjectUploadModel?.ReadFieldInformation("ShowInSelfService"));
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value.ToString(), "ShowInSelfService");
        }
        public string QuickJournal
        {
            // Like Priority, an empty field shows the prompt text rather than an empty string.
            get => string.IsNullOrEmpty(_relatedBusinessObjectUploadModel?.ReadFieldInformation("QuickJournal")) ? "Select quick journal" : _relatedBusinessObjectUploadModel?.ReadFieldInformation("QuickJournal");
            set
            {
                _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "QuickJournal");
                OnPropertyChanged(nameof(QuickJournal));
            }
        }
        public string CreatedBy
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("CreatedBy");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "CreatedBy");
        }

        public string CreatedByID
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("CreatedByID");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "CreatedByID");
        }

        public string CreatedDateTime
        {
            get => _relatedBusinessObjectUploadModel?.ReadFieldInformation("CreatedDateTime");
            set => _relatedBusinessObjectUploadModel?.SetFieldInformation(value, "CreatedDateTime");
        }

        #endregion
        private void SetJournal()
        {
            try
            {
                // SingleOrDefault throws if more than one row matches, and that exception is
                // caught below. If no "Journal" summary exists, journalSummary is null and the
                // template lookup then searches for a null BusObId.
                var journalSummary = SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.Summary>().SingleOrDefault(x => x.Name == "Journal")?.GroupSummaries.SingleOrDefault(x => x.Name == "JournalNote");
                var journalType = SqlDbBase.Instance.DatabaseConnection.Table<Connector.Model.TemplateResponse>().SingleOrDefault(x => x.BusObId == journalSummary?.BusObId);

                // The model must exist before the property assignments below run, because each one
                // writes into it. If it is not created, those assignments silently do nothing.
                _relatedBusinessObjectUploadModel = new RelatedBusinessObjectUploadModel
                {
                    BusObRecId = Guid.NewGuid().ToString(),
                    UploadType = Enum.UploadType.New.ToString(),
                    BusObId = journalSummary?.BusObId,
                    Fields = journalType?.Fields
                };

                JournalTypeID = journalSummary?.BusObId;
                JournalTypeName = journalSummary?.DisplayName;
                OwnedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
                OwnedByID = StaticData.Instance.ActiveUser.RecordId;
                OwnedByTeam = StaticData.Instance.ActiveUser.ReadFieldInformation("DefaultTeamName");
                OwnedByTeamID = StaticData.Instance.ActiveUser.ReadFieldInformation("DefaultTeamID");
                CreatedBy = StaticData.Instance.ActiveUser.ReadFieldInformation("FullName");
                CreatedByID = StaticData.Instance.ActiveUser.RecordId;
                // The timestamp is formatted with the culture named by the service info. An
                // unknown culture name throws here, and that exception lands in the catch below.
                CreatedDateTime = DateTime.Now.ToString(CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture));
            }
            catch (Exception e)
            {
                // Any failure while loading or prefilling only shows an alert. The model may be
                // left null, or created but only partly filled.
                Display.DisplayMessage(@"Journal Error", e.Message ?? "", @"OK");
            }
        }

        #region Commands
        public ICommand OpenPriority
        {
            get
            {
                return new Command(async () =>
                {
                    // A new channel name for each popup means only this handler receives that
                    // popup's selection.
                    var randomMessageId = Guid.NewGuid().ToString();

                    MessagingCenter.Subscribe<object>(this, randomMessageId, (messageSender) =>
                    {
                        // A null sender counts as no selection. The handler unsubscribes in both
                        // cases, so it runs at most once.
                        if (messageSender != null)
                        {
                            Priority = ((LookupTableListItem)messageSender).LookupTableItem;
                        }

                        MessagingCenter.Unsubscribe<object>(this, randomMessageId);
                    });
                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Journal Priority",
                       new ListViewPage(new LookupTableViewCell(), PriorityList, randomMessageId,
                           nameof(LookupTableListItem.LookupTableItem))));
                });
            }
        }
        /// <summary>
        /// A new three-item list is built on every access.
        /// </summary>
        private static IEnumerable<LookupTableListItem> PriorityList => new List<LookupTableListItem>
            {
                new  LookupTableListItem{LookupTableItem = "Low"},
                new  LookupTableListItem{LookupTableItem = "Normal"},
                new  LookupTableListItem{LookupTableItem = "High"}

            };
        public ICommand OpenQuickJournal
        {
            get
            {
                return new Command(async () =>
                {
                    var randomMessageId = Guid.NewGuid().ToString();
                    // The rows are mapped into list items, keeping the quick journal name for
                    // display and its note text in Variable1.
                    var table = SqlDbBase.Instance.GetTable<QuickJournals>();

                    // Select is lazy, so the rows are mapped when the list page enumerates them. A
                    // null table passes a null source to the page.
                    var quickJournal = table?.Select(item => new LookupTableListItem
                    {
                        LookupTableItem = item.QuickJournal,
                        Variable1 = item.Note,
                    });
                    MessagingCenter.Subscribe<object>(this, randomMessageId, (messageSender) =>
                    {
                        if (messageSender != null)
                        {
                            // Picking a quick journal also replaces whatever text Details already
                            // held with that entry's note.
                            QuickJournal = ((LookupTableListItem)messageSender).LookupTableItem;
                            Details = ((LookupTableListItem)messageSender).Variable1;
                        }

                        MessagingCenter.Unsubscribe<object>(this, randomMessageId);
                    });

                    await PopupNavigation.Instance.PushAsync(new BasePopUpPage("Quick journal",
                       new ListViewPage(new LookupTableViewCell(), quickJournal, randomMessageId,
                           nameof(LookupTableListItem.LookupTableItem))));
                });
            }
        }
        public ICommand Save
        {
            get
            {
                return new Command(async () =>
                {
                    // The raw fields are checked rather than the properties, because the Priority
                    // getter would return its non-empty prompt. If the model is null, the first
                    // check fails, so the upload is never called with null. Only the first missing
                    // field is reported.
                    if (string.IsNullOrEmpty(_relatedBusinessObjectUploadModel?.ReadFieldInformation("Priority")))
                    {
                        Display.DisplayMessage(AppResources.Attention, AppResources.PleaseSelectPriority + ".", AppResources.OK);
                        return;
                    }
                    if (string.IsNullOrEmpty(_relatedBusinessObjectUploadModel?.ReadFieldInformation("Details")))
                    {
                        Display.DisplayMessage(AppResources.Attention, AppResources.PleaseCompleteDetails + ".", AppResources.OK);
                        return;
                    }
                    // A new uploader is created for each save.
                    await new LanneviaUpload().UploadRelatedBusinessObject(_relatedBusinessObjectUploadModel);
                    // This is sent only after the awaited upload finishes. If the upload throws,
                    // no completion message is sent.
                    MessagingCenter.Send(new Message(), "NewJournalCompleted");
                });
            }
        }
        #endregion

    }
}
