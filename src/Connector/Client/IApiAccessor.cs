namespace iService.Connector.Client
{
    /// <summary>
    /// An API client whose default headers can be set from outside.
    /// </summary>
    public interface IApiAccessor
    {
        Configuration Configuration { get; }
    }
}
