namespace iService.Connector.Model
{
    /// <summary>
    /// Adds a user to a team.
    /// </summary>
    public class SaveTeamMemberRequest
    {
        public string TeamId { get; set; }
        public string UserRecordId { get; set; }
        public bool? IsTeamManager { get; set; }
        public bool? SetAsDefaultTeam { get; set; }
    }
}
