namespace iService.Connector.Model
{
    /// <summary>
    /// Field types whose attachments to list.
    /// </summary>
    public enum TypeEnum
    {
        DROP_DOWN_LIST_SELECTION,
        MULTILINE_TEXT_STRING,
        NUMBER,
        PERCENTAGE,
        SINGLELINE_TEXT_STRING,
        ZERO_PADDED_NUMBER
    }
}
