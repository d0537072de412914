/*
 * Customer record that serves both as a SQLite row and as a source for UI images. The static
 * CreateSqlModel builds it from a server ReadResponse plus avatar bytes passed in separately,
 * reading each field by name and parsing VIP to a bool. AvatarImage turns the stored bytes into an
 * ImageSource on every read and falls back to an embedded placeholder picture. GetFields
 * translates the class's property names into server field IDs using the cached SchemaResponse row
 * for the summary's business object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using iService.Connector.Model;
using iService.Helpers;
using iService.Helpers.Sqlite;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
	/// <summary>
	/// Business object Customer model.
	/// </summary>
	public class Customer : LanneviaBusinessObject
	{
		/// <summary>
		/// Customer avatar bytes.
		/// </summary>
		public byte[] AvatarBytes { get; set; }

		/// <summary>
		/// Ignore keeps this computed image out of the SQLite table, and it is rebuilt from
		/// AvatarBytes each time it is read.
		/// </summary>
		[Ignore]
		public ImageSource AvatarImage
		{
			get
			{
				// A null array and a zero-length array both count as no avatar.
				if (AvatarBytes != null && AvatarBytes.Length > 0)
				{
					// The factory lambda makes a new MemoryStream over the same array each time
					// the image loads, so the source can be read more than once.
					return ImageSource.FromStream(() => new MemoryStream(AvatarBytes));
				}

				// The placeholder comes from an embedded resource path when no bytes are present.
				var resourceExtension = new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" };
				return resourceExtension.ProvideValue();
			}
		}

		[MaxLength(50)]
		public string FirstName { get; set; }

		[MaxLength(50)]
		public string LastName { get; set; }

		[MaxLength(150)]
		public string FullName { get; set; }

		[MaxLength(30)]
		public string CustomerTypeName { get; set; }

		[MaxLength(42)]
		public string CustomerTypeID { get; set; }

		[MaxLength(200)]
		public string Email { get; set; }

		[MaxLength(30)]
		public string Phone { get; set; }

		[MaxLength(100)]
		public string Department { get; set; }

		[MaxLength(100)]
		public string Avatar { get; set; }

		[MaxLength(30)]
		public string LastModDateTime { get; set; }

		[MaxLength(40)]
		public string Address1 { get; set; }

		[MaxLength(40)]
		public string Address2 { get; set; }

		[MaxLength(50)]
		public string City { get; set; }

		[MaxLength(100)]
		public string Country { get; set; }

		[MaxLength(100)]
		public string Office { get; set; }

		[MaxLength(15)]
		public string Building { get; set; }

		[MaxLength(15)]
		public string Room { get; set; }

		[MaxLength(100)]
		public string Manager { get; set; }

		[MaxLength(50)]
		public string SLAName { get; set; }

		[MaxLength(255)]
		public string ProvinceStateName { get; set; }

		[MaxLength(30)]
		public string Mobile { get; set; }

		public bool? VIP { get; set; }

		[MaxLength(25)]
		public string Status { get; set; }

		[MaxLength(15)]
		public string PostalCodeZip { get; set; }

		[MaxLength(30)]
		public string FaxNumber { get; set; }

		[MaxLength(12)]
		public string Longitude { get; set; }

		[MaxLength(12)]
		public string Latitude { get; set; }

		/// <summary>
		/// Create new customer instance based on Server ReadResponse and avatar bytes .
		/// </summary>
		/// <param name="readResponse">Server returned object.</param>
		/// <param name="avatarBytes">Customer avatar.</param>
		/// <returns>LanneviaBusinessObject object.</returns>
		public static LanneviaBusinessObject CreateSqlModel(ReadResponse readResponse, byte[] avatarBytes)
		{
			if (readResponse == null)
			{
				return null;
			}

			// Any exception while reading fields is swallowed and reported as null, the same
			// result as a null response.
			try
			{
				// VIP is always true or false here, never null. Empty or missing text gives false,
				// "True" or "true" gives true, and text such as "yes" fails TryParse and gives
				// false.
				return new Customer
				{
					BusObId = readResponse.BusObId,
					BusObPublicId = readResponse.BusObPublicId,
					BusObRecId = readResponse.BusObRecId,
					AvatarBytes = avatarBytes,
					FirstName = readResponse.ReadFieldInformation("FirstName"),
					LastName = readResponse.ReadFieldInformation("LastName"),
					FullName = readResponse.ReadFieldInformation("FullName"),
					CustomerTypeName = readResponse.ReadFieldInformation("CustomerTypeName"),
					Email = readResponse.ReadFieldInformation("Email"),
					Phone = readResponse.ReadFieldInformation("Phone"),
					Department = readResponse.ReadFieldInformation("Department"),
					Avatar = readResponse.ReadFieldInformation("Avatar"),
					LastModDateTime = readResponse.ReadFieldInformation("LastModDateTime"),
					City = readResponse.ReadFieldInformation("City"),
					Address1 = readResponse.ReadFieldInformation("Address1"),
					Address2 = readResponse.ReadFieldInformation("Address2"),
					Office = readResponse.ReadFieldInformation("Office"),
					Building = readResponse.ReadFieldInformation("Building"),
					Room = readResponse.ReadFieldInformation("Room"),
					Country = readResponse.ReadFieldInformation("Country"),
					Manager = readResponse.ReadFieldInformation("Manager"),
					SLAName = readResponse.ReadFieldInformation("SLAName"),
					ProvinceStateName = readResponse.ReadFieldInformation("ProvinceStateName"),
					Mobile = readResponse.ReadFieldInformation("Mobile"),
					CustomerTypeID = readResponse.ReadFieldInformation("CustomerTypeID"),
					VIP = !string.IsNullOrEmpty(readResponse.ReadFieldInformation("VIP")) && bool.TryParse(readResponse.ReadFieldInformation("VIP"), out var result) && result,
					Status = readResponse.ReadFieldInformation("Status"),
					PostalCodeZip = readResponse.ReadFieldInformation("PostalCodeZip"),
					FaxNumber = readResponse.ReadFieldInformation("FaxNumber"),
					Longitude = readResponse.ReadFieldInformation("Longitude"),
					Latitude = readResponse.ReadFieldInformation("Latitude")
				};
			}
			catch
			{
				return null;
			}
		}

		/// <inheritdoc/>
		public override List<string> GetFields(Summary summary)
		{
			// Reflection lists every public property, including AvatarBytes, AvatarImage and
			// inherited ones, not only the stored columns.
			var messFields = GetType().GetProperties().Select(item => item.Name).ToList();
			// SingleOrDefault throws if the cached schema table holds more than one row for this
			// BusObId.
			var schema = SqlDbBase.Instance.DatabaseConnection.Table<SchemaResponse>().SingleOrDefault(x => x.BusObId == summary.BusObId);
			// Each property name is looked up among the schema's field definitions by exact name,
			// and names with no definition or with an empty FieldId are dropped. For example, a
			// matched FirstName and an unmatched AvatarImage give a one-element list.
			return messFields.Select(field => schema.FieldDefinitions.SingleOrDefault(x => x.Name == field)?.FieldId).Where(fieldId => !string.IsNullOrEmpty(fieldId)).ToList();
		}

		/// <inheritdoc/>
		public override void DropTable()
		{
			base.DropTable();
		}
	}
}
