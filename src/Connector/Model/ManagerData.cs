namespace iService.Connector.Model
{
    /// <summary>
    /// A folder tree (gallery folders, one-step actions).
    /// </summary>
    public class ManagerData
    {
        public ManagerFolder Root { get; set; }
    }
}
