namespace iService.Connector.Model
{
    /// <summary>
    /// The answer to adding a team member; the app only checks that there is one.
    /// </summary>
    public class SaveTeamMemberResponse
    {
    }
}
