using System.Collections.Generic;
using System.IO;
using iService.Connector.Model;
using iService.Helpers;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
	/// <summary>
	/// Business object UserInfo model: a staff user of the Lannevia server.
	/// </summary>
	public class UserInfo : LanneviaBusinessObject
	{
		/// <summary>
		/// User avatar bytes.
		/// </summary>
		public byte[] AvatarBytes { get; set; }

		/// <summary>
		/// Rebuilt from AvatarBytes on each read, with the bundled placeholder when there are none.
		/// </summary>
		[Ignore]
		public ImageSource AvatarImage
		{
			get
			{
				if (AvatarBytes != null && AvatarBytes.Length > 0)
				{
					return ImageSource.FromStream(() => new MemoryStream(AvatarBytes));
				}

				var resourceExtension = new ImageResourceExtension { Source = "Resources.Images.General.no_image.jpg" };
				return resourceExtension.ProvideValue();
			}
		}

		/// <summary>
		/// The user's teams; SQLite keeps them in TeamsJson (and as UserTeamMemberShipModel rows).
		/// </summary>
		[Ignore]
		public List<Team> Teams { get; set; }

		/// <summary>
		/// The SQLite column behind Teams, so a user read back from SQLite has his teams.
		/// </summary>
		[JsonIgnore]
		public string TeamsJson
		{
			get => JsonConvert.SerializeObject(Teams);
			set => Teams = value == null ? null : JsonConvert.DeserializeObject<List<Team>>(value);
		}

		[MaxLength(50)]
		public string FirstName { get; set; }

		[MaxLength(50)]
		public string LastName { get; set; }

		[MaxLength(150)]
		public string FullName { get; set; }

		[MaxLength(200)]
		public string Email { get; set; }

		[MaxLength(30)]
		public string Phone { get; set; }

		[MaxLength(30)]
		public string CellPhone { get; set; }

		[MaxLength(42)]
		public string DefaultTeamID { get; set; }

		[MaxLength(100)]
		public string DefaultTeamName { get; set; }

		[MaxLength(100)]
		public string Avatar { get; set; }

		[MaxLength(30)]
		public string LastModifiedDateTime { get; set; }

		/// <summary>
		/// Create a new user instance from the server's ReadResponse and avatar bytes.
		/// </summary>
		/// <param name="readResponse">Server returned object.</param>
		/// <param name="avatarBytes">User avatar.</param>
		/// <returns>The user, or null when there is no response.</returns>
		public static UserInfo CreateSqlModel(ReadResponse readResponse, byte[] avatarBytes)
		{
			return CreateSqlModel(readResponse, avatarBytes, null);
		}

		/// <summary>
		/// Create a new user instance from the user read by login id, with avatar bytes and teams.
		/// </summary>
		public static UserInfo CreateSqlModel(UserV2 user, byte[] avatarBytes, List<Team> teams)
		{
			return CreateSqlModel(user == null ? null : new ReadResponse { BusObRecId = user.RecordId, Fields = user.Fields }, avatarBytes, teams);
		}

		/// <summary>
		/// Create a new user instance from the server's ReadResponse, avatar bytes and teams.
		/// </summary>
		public static UserInfo CreateSqlModel(ReadResponse readResponse, byte[] avatarBytes, List<Team> teams)
		{
			if (readResponse == null)
			{
				return null;
			}

			return new UserInfo
			{
				BusObId = readResponse.BusObId,
				BusObPublicId = readResponse.BusObPublicId,
				BusObRecId = readResponse.BusObRecId,
				AvatarBytes = avatarBytes,
				Teams = teams ?? new List<Team>(),
				FirstName = readResponse.ReadFieldInformation("FirstName"),
				LastName = readResponse.ReadFieldInformation("LastName"),
				FullName = readResponse.ReadFieldInformation("FullName"),
				Email = readResponse.ReadFieldInformation("Email"),
				Phone = readResponse.ReadFieldInformation("Phone"),
				CellPhone = readResponse.ReadFieldInformation("CellPhone"),
				DefaultTeamID = readResponse.ReadFieldInformation("DefaultTeamID"),
				DefaultTeamName = readResponse.ReadFieldInformation("DefaultTeamName"),
				Avatar = readResponse.ReadFieldInformation("Avatar"),
				LastModifiedDateTime = readResponse.ReadFieldInformation("LastModifiedDateTime")
			};
		}
	}
}
