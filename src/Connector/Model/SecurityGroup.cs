namespace iService.Connector.Model
{
    /// <summary>
    /// A security group.
    /// </summary>
    public class SecurityGroup
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
