/*
 * Reads the server's security groups from the V2 endpoint through the shared Instance and the base
 * class's Call, which receives displayError unchanged.
 */
using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// Security groups.
    /// </summary>
    public class LanneviaSecurityApi : LanneviaApiBase
    {
        private static LanneviaSecurityApi _instance;

        public static LanneviaSecurityApi Instance
        {
            get => _instance ?? (_instance = new LanneviaSecurityApi());
            set => _instance = value;
        }

        public SecurityGroupV2Response SecurityGetSecurityGroupsV2(bool displayError = false)
        {
            return Call(api => api.Get<SecurityGroupV2Response>("api/V2/getsecuritygroups"), displayError);
        }
    }
}
