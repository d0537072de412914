namespace iService.Connector.Model
{
    /// <summary>
    /// Whether a one-step action completed.
    /// </summary>
    public class OneStepActionResponse
    {
        public bool? Completed { get; set; }
        public bool? HasError { get; set; }
        public string ErrorMessage { get; set; }
    }
}
