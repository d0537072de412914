namespace iService.Connector.Model
{
    /// <summary>
    /// An item of a folder tree; StandInKey names a one-step action.
    /// </summary>
    public class ManagerItem
    {
        public string Name { get; set; }
        public string StandInKey { get; set; }
    }
}
