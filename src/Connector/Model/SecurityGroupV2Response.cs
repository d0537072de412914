using System.Collections.Generic;

namespace iService.Connector.Model
{
    /// <summary>
    /// A list of security groups.
    /// </summary>
    public class SecurityGroupV2Response
    {
        public List<SecurityGroup> SecurityGroups { get; set; }
    }
}
