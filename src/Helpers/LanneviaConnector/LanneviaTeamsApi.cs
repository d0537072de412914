using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Teams and team members.
    /// </summary>
    public class LanneviaTeamsApi : LanneviaApiBase
    {
        private static LanneviaTeamsApi _instance;

        public static LanneviaTeamsApi Instance
        {
            get => _instance ?? (_instance = new LanneviaTeamsApi());
            set => _instance = value;
        }

        public static SaveTeamMemberRequest CreateAddUserToTeamRequest(string userRecId, string teamId, bool isTeamManager, bool setAsDefaultTeam)
        {
            return new SaveTeamMemberRequest
            {
                UserRecordId = userRecId,
                TeamId = teamId,
                IsTeamManager = isTeamManager,
                SetAsDefaultTeam = setAsDefaultTeam
            };
        }

        public TeamsV2Response TeamsGetTeamsV2(bool displayError = false)
        {
            return Call(api => api.Get<TeamsV2Response>("api/V2/getteams"), displayError);
        }

        /// <summary>
        /// The same blocking call as TeamsGetTeamsV2, under the name some callers use.
        /// </summary>
        public TeamsV2Response TeamsGetTeamsV2Async(bool displayError = false)
        {
            return TeamsGetTeamsV2(displayError);
        }

        public TeamsV2Response TeamsGetUsersTeamsV2(string userRecordId, bool displayError = false)
        {
            return Call(api => api.Get<TeamsV2Response>("api/V2/getusersteams/userrecordid/" + Segment(userRecordId)), displayError);
        }

        /// <summary>
        /// Adds the user to the team (a blocking call); not null when the server accepted it.
        /// </summary>
        public SaveTeamMemberResponse TeamsSaveTeamMemberV1Async(SaveTeamMemberRequest request, bool displayError = false)
        {
            return Call(api => api.Post<SaveTeamMemberResponse>("api/V1/saveteammember", request) ?? new SaveTeamMemberResponse(), displayError);
        }
    }
}
