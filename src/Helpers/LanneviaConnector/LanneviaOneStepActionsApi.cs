using iService.Connector.Model;

namespace iService.Helpers.LanneviaConnector
{
    /// <summary>
    /// One-step actions: the tree of those for a business object, and running one on a record.
    /// </summary>
    public class LanneviaOneStepActionsApi : LanneviaApiBase
    {
        private static LanneviaOneStepActionsApi _instance;

        public static LanneviaOneStepActionsApi Instance
        {
            get => _instance ?? (_instance = new LanneviaOneStepActionsApi());
            set => _instance = value;
        }

        /// <summary>
        /// The actions of the business object whose id is association.
        /// </summary>
        public ManagerData OneStepActionsGetOneStepActionsByAssociationV1(string association, bool displayError = false)
        {
            return Call(api => api.Get<ManagerData>("api/V1/getonestepactions/association/" + Segment(association)), displayError);
        }

        public OneStepActionResponse OneStepActionsRunOneStepActionV1(OneStepActionRequest request, bool displayError = false)
        {
            return Call(api => api.Post<OneStepActionResponse>("api/V1/runonestepaction", request), displayError);
        }
    }
}
