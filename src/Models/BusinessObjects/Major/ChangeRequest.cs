namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// No extra columns; the type name matches the Summary name that RelatedChangeRequest looks up.
    /// </summary>
    public class ChangeRequest : LanneviaBusinessObject
    {
    }
}
