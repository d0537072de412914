namespace iService.Connector.Model
{
    /// <summary>
    /// The answer to a user save: the UserInfo record id, or the error.
    /// </summary>
    public class UserSaveV2Response
    {
        public string BusObRecId { get; set; }
        public bool? HasError { get; set; }
    }
}
