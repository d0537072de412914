namespace iService.Connector.Model
{
    /// <summary>
    /// An answer to a prompt of a one-step action; the app runs actions without prompts, so it
    /// only ever sends an empty list of these.
    /// </summary>
    public class SimplePromptValue
    {
    }
}
