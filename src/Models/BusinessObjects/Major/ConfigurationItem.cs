/*
 * ConfigurationItem is the locally cached form of a configuration item record. CreateSqlModel
 * copies a read response's fields into a new instance, parsing dates, coordinates and the VIP flag
 * with the active service culture. CreateBusinessObject hands the table check for this type to the
 * shared database helper before rows are written. GetFields(summary) turns the class's property
 * names into the schema's field ids, so a request asks only for columns this class holds.
 * StatusImage and IconStatus supply the status icon shown for a row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using FFImageLoading.Svg.Forms;
using iService.Helpers.LanneviaConnector;
using Xamarin.Essentials;

namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Inherits the three BusOb key columns, so each row is keyed by BusObRecId.
    /// </summary>
    public class ConfigurationItem : LanneviaBusinessObject
    {
        #region StatusImage

        /// <summary>
        /// color1 and color2 become FillColor1 and FillColor2 of the gradient; IconStatus passes
        /// the Secondary resource colour first, then Primary.
        /// </summary>
        public static ImageSource StatusImage(string status, Color color1, Color color2)
        {
            // Status text is matched exactly and case-sensitively, so "in repair" or "InRepair"
            // does not hit the "In Repair" case.
            switch (status)
            {
                case "Active":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.active.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Down":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.down.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Ordered":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.ordered.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Planned":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.planned.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                // Multi-word statuses map to one-word icon files: In Repair to repair.svg,
                // Stolen/MIA to stolen.svg, In Testing to testing.svg, In Stock to stock.svg.
                case "In Repair":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.repair.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Stolen/MIA":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.stolen.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "In Testing":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.testing.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Retired":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.retired.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "In Stock":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.stock.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Requested":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.requested.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                // Any status not listed, null or empty included, gets the new.svg icon rather than
                // an error.
                default:
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.ConfigurationItem.ConfigItemStatus.new.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
            }
        }

        /// <summary>
        /// The icon of this item's status, as a search result row shows it. It is no column, no
        /// JSON property and no search criterion.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        [SkipProperty]
        public ImageSource IconStatus => StatusImage(Status, (Color)Application.Current.Resources["Secondary"], (Color)Application.Current.Resources["Primary"]);

        #endregion

        /// <summary>
        /// Each MaxLength gives the declared length of the column SQLite-net creates for the
        /// property; properties without it, such as Description, get no declared limit.
        /// </summary>
        [MaxLength(25)]
        [JsonProperty]
        public string AssetTag { get; set; }

        [MaxLength(100)]
        [JsonProperty]
        public string AssetType { get; set; }

        [MaxLength(30)]
        [JsonProperty]
        public string AssignedTeam { get; set; }

        /// <summary>
        /// The ...ID columns hold record ids with the same 42-character limit as BusObRecId, each
        /// next to its display name.
        /// </summary>
        [MaxLength(42)]
        [JsonProperty]
        public string AssignedTeamID { get; set; }

        [MaxLength(50)]
        [JsonProperty]
        public string AssignedTo { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string AssignedToID { get; set; }

        [MaxLength(100)]
        [JsonProperty]
        public string Barcode { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string ConfigurationItemTypeID { get; set; }

        [MaxLength(30)]
        [JsonProperty]
        public string ConfigurationItemTypeName { get; set; }

        /// <summary>
        /// Null when the service value is missing or does not parse as a date in the service
        /// culture.
        /// </summary>
        [JsonProperty]
        public DateTime? CreatedDateTime { get; set; }

        [JsonProperty]
        public string Description { get; set; }

        [MaxLength(50)]
        [JsonProperty]
        public string FriendlyName { get; set; }

        [MaxLength(50)]
        [JsonProperty]
        public string HostName { get; set; }

        [MaxLength(50)]
        [JsonProperty]
        public string LastModBy { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string LastModByID { get; set; }

        [JsonProperty]
        public DateTime? LastModifiedDateTime { get; set; }

        /// <summary>
        /// Latitude and Longitude are decimal?, so CreateSqlModel can leave them null when parsing
        /// fails.
        /// </summary>
        [JsonProperty]
        public decimal? Latitude { get; set; }

        [JsonProperty]
        public decimal? Longitude { get; set; }

        [MaxLength(50)]
        [JsonProperty]
        public string Manufacturer { get; set; }

        [MaxLength(80)]
        [JsonProperty]
        public string Model { get; set; }

        [MaxLength(150)]
        [JsonProperty]
        public string PrimaryUserName { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string PrimaryUserRecID { get; set; }

        /// <summary>
        /// Null when the service value is neither true nor false, in any letter case.
        /// </summary>
        [JsonProperty]
        public bool? PrimaryUserVIP { get; set; }

        [MaxLength(80)]
        [JsonProperty]
        public string SerialNumber { get; set; }

        /// <summary>
        /// IconStatus reads this value, so its text must equal one of the StatusImage cases to get
        /// a specific icon.
        /// </summary>
        [MaxLength(50)]
        [JsonProperty]
        public string Status { get; set; }

        [MaxLength(42)]
        [JsonProperty]
        public string StatusID { get; set; }


        /// <summary>
        /// Passes the table check for this type to the shared database helper; call it before
        /// inserting ConfigurationItem rows.
        /// </summary>
        public override void CreateBusinessObject()
        {
            SqlDbBase.Instance.CheckTable<ConfigurationItem>();
        }

        /// <summary>
        /// This hides rather than overrides the base CreateSqlModel, so a call through a
        /// LanneviaBusinessObject reference reaches the base version instead.
        /// </summary>
        public ConfigurationItem CreateSqlModel(ReadResponse readResponse)
        {
            // A null response gives a null model rather than an exception.
            if (readResponse == null)
                return null;
            // Any exception while mapping yields null instead of a partial model. For example, an
            // unknown culture name in CsmCulture makes GetCultureInfo throw.
            try
            {
                // The BusOb ids come straight from the response, and every other value is read by
                // field name. Text is copied unchanged. Dates use the CsmCulture format with
                // RoundtripKind, so a value ending in Z is read as UTC. Coordinates use
                // NumberStyles.Number, so under a culture with a comma decimal mark, "51,5" parses
                // to 51.5. Any typed value that fails to parse becomes null.
                return new ConfigurationItem()
                {
                    BusObId = readResponse.BusObId,
                    BusObPublicId = readResponse.BusObPublicId,
                    BusObRecId = readResponse.BusObRecId,
                    AssetTag = readResponse.ReadFieldInformation("AssetTag"),
                    AssetType = readResponse.ReadFieldInformation("AssetType"),
                    ConfigurationItemTypeName =
                        readResponse.ReadFieldInformation("ConfigurationItemTypeName"),
                    Description = readResponse.ReadFieldInformation("Description"),
                    Manufacturer = readResponse.ReadFieldInformation("Manufacturer"),
                    HostName = readResponse.ReadFieldInformation("HostName"),
                    AssignedTeam = readResponse.ReadFieldInformation("AssignedTeam"),
                    LastModifiedDateTime = System.DateTime.TryParse(
                        readResponse.ReadFieldInformation("LastModifiedDateTime"),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime date1)
                        ? date1
                        : (DateTime?)null,
                    CreatedDateTime = System.DateTime.TryParse(
                        readResponse.ReadFieldInformation("CreatedDateTime"),
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture),
                        System.Globalization.DateTimeStyles.RoundtripKind, out System.DateTime date2)
                        ? date2
                        : (DateTime?)null,
                    LastModByID = readResponse.ReadFieldInformation("LastModByID"),
                    LastModBy = readResponse.ReadFieldInformation("LastModBy"),
                    AssignedToID = readResponse.ReadFieldInformation("AssignedToID"),
                    AssignedTo = readResponse.ReadFieldInformation("AssignedTo"),
                    AssignedTeamID = readResponse.ReadFieldInformation("AssignedTeamID"),
                    Status = readResponse.ReadFieldInformation("Status"),
                    StatusID = readResponse.ReadFieldInformation("StatusID"),
                    ConfigurationItemTypeID = readResponse.ReadFieldInformation("ConfigurationItemTypeID"),
                    SerialNumber = readResponse.ReadFieldInformation("SerialNumber"),
                    Barcode = readResponse.ReadFieldInformation("Barcode"),
                    FriendlyName = readResponse.ReadFieldInformation("FriendlyName"),
                    Longitude = decimal.TryParse(readResponse.ReadFieldInformation("Longitude"),
                        System.Globalization.NumberStyles.Number,
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), out decimal num2)
                        ? num2
                        : (decimal?)null,
                    Latitude = decimal.TryParse(readResponse.ReadFieldInformation("Latitude"),
                        System.Globalization.NumberStyles.Number,
                        CultureInfo.GetCultureInfo(StaticData.Instance.ActiveServiceInfo.CsmCulture), out decimal num)
                        ? num
                        : (decimal?)null,
                    PrimaryUserName = readResponse.ReadFieldInformation("PrimaryUserName"),
                    PrimaryUserRecID = readResponse.ReadFieldInformation("PrimaryUserRecID"),
                    PrimaryUserVIP = bool.TryParse(readResponse.ReadFieldInformation("PrimaryUserVIP"), out bool isVip)
                        ? isVip
                        : (bool?)null

                };
            }
            catch
            {
                // The error is swallowed, so callers must treat null both as a missing response
                // and as a failed mapping.
                return null;
            }
        }

        /// <summary>
        /// Unlike the base GetFields, the summary is passed in rather than looked up by type name.
        /// It must not be null, because its BusObId is read directly.
        /// </summary>
        public override List<string> GetFields(Summary summary)
        {
            // Reflection returns every public property, IconStatus and Name included. Names with
            // no schema definition of the same name are dropped, so those two yield nothing unless
            // the schema defines such fields.
            IEnumerable<string> fields = GetType().GetProperties().Select(item => item.Name);
            SchemaResponse schema = SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>()
                .SingleOrDefault(x => x.BusObId == summary.BusObId);
            // SingleOrDefault throws if the schema holds two definitions with the same name. With
            // no schema row for the summary, the result is empty.
            return fields.Select(field => schema?.FieldDefinitions.SingleOrDefault(x => x.Name == field)?.FieldId)
                .Where(fieldId => !string.IsNullOrEmpty(fieldId)).ToList();
        }
    }
}
