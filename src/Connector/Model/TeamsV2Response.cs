using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// A list of teams.
    /// </summary>
    public class TeamsV2Response
    {
        public List<Team> Teams { get; set; }
    }
}
