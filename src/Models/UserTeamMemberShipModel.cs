/*
 * SQLite row linking a record ID to a team's ID and name; the database assigns Id on insert.
 */
using SQLite;

namespace iService.Models
{
    public class UserTeamMemberShipModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string RecordId { get; set; }
        public string TeamId { get; set; }
        public string TeamName { get; set; }
    }
}
