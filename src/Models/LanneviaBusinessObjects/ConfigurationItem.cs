/*
 * Adapts configuration items to the main screen by turning a cached configuration-item row into a
 * list entry and, given a record id, building a page from the local SQLite cache. Opening a page
 * needs two cached rows: the item itself and the TemplateResponse for its BusObId. The template
 * supplies the field list, and reflection fills it from the item's properties. New configuration
 * items cannot be started from the main screen.
 */
using System;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.LanneviaConnector;
using iService.Helpers.Sqlite;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using iService.Views;
using Xamarin.Forms;


namespace iService.Models.LanneviaBusinessObjects
{
    public class ConfigurationItem : UserLanneviaObjects
    {
        public override string MyItemsText => AppResources.MyConfigs;

        public override string TeamItemsText => AppResources.TeamConfigItems;

        public override string NewItemText => AppResources.NewConfig;

        /// <summary>
        /// Keeps the new-item entry hidden for this type, unlike Incident.
        /// </summary>
        public override bool NewItemVisible => false;
        
        /// <summary>
        /// Date and Time both fall back to DateTime's default value when CreatedDateTime is null or
        /// does not parse under the active CSM culture. The time is on the 24-hour clock.
        /// </summary>
        public override MainScreenItemModel CreateListItem(Models.BusinessObjects.Major.ConfigurationItem readResponse)
        {
            // Unlike Incident and Task, values come from typed properties of the cached row rather
            // than from ReadFieldInformation lookups by field name. The "/" in the date format is
            // replaced by the current culture's date separator.
            var model = new MainScreenItemModel
            {
                Description = readResponse.ConfigurationItemTypeName,
                Team = readResponse.AssignedTeam,
                BusObPublicId = readResponse.BusObPublicId,
                Date = (readResponse.CreatedDateTime ?? default(DateTime)).ToString("dd/MM/yyyy"),
                Time = (readResponse.CreatedDateTime ?? default(DateTime)).ToString("HH:mm"),
                Icon = Models.BusinessObjects.Major.ConfigurationItem.StatusImage(readResponse.Status,
                    (Color) Application.Current.Resources["Secondary"],
                    (Color) Application.Current.Resources["Primary"]),
                BusObRecId = readResponse.BusObRecId,
                OwnedById = readResponse.AssignedToID,
                Status = readResponse.Status
            };
            return model;
        }

        public override ContentPage SetUpMainScreen(string busObRecId)
        {
            // SingleOrDefault returns null when no cached row has this record id and throws if
            // more than one does. A null result gives the caller no page.
            var config = SqlDbBase.Instance.DatabaseConnection.Table<Models.BusinessObjects.Major.ConfigurationItem>()
                .SingleOrDefault(x => x.BusObRecId == busObRecId);
            if (config == null)
                return null;

            // The template supplies the field list the page is built on, so without a cached
            // template for this business object type no page is made.
            var template =
                SqlDbBase.Instance.DatabaseConnection.Table<TemplateResponse>().SingleOrDefault(x => x.BusObId == config.BusObId);
            if (template == null)
                return null;

            var readResponse = new ReadResponse
            {
                BusObId = config.BusObId,
                BusObPublicId = config.BusObPublicId,
                BusObRecId = config.BusObRecId,
                Fields = template.Fields
            };

            // Each public property of the cached type is written to the field of the same name, so
            // renaming a property changes which field it fills. Properties whose value is null are
            // skipped.
            var propList = typeof(Models.BusinessObjects.Major.ConfigurationItem).GetProperties();
            foreach (var propInfo in propList)
            {
                try
                {
                    var config2 = propInfo.GetValue(config);
                    if (config2 == null)
                        continue;

                    readResponse.SetFieldInformation(config2.ToString(), propInfo.Name, false);
                }
                catch (Exception ex)
                {
                    // A failure while reading or writing any property is shown to the user and
                    // abandons the whole page rather than just that property.
                    Display.DisplayMessage("ConfigItem error", ex.Message, "OK");
                    return null;
                }
            }

            // The cached row keeps the owner and the asset status as AssignedToID and Status; the
            // page reads them as OwnedByID and AssetStatus.
            readResponse.SetFieldInformation(config.AssignedToID, "OwnedByID", false);
            readResponse.SetFieldInformation(config.Status, "AssetStatus", false);
            return new BasePage(new ConfigurationItemViewModel(readResponse));
        }

        public override void GetObjects(UserLanneviaObjects businessObjects, int elements, double dbBasicsNumber, bool? showTeamItems = null)
        {
        }
    }
}
