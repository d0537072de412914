namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Journal Model.
    /// </summary>
    public class Journal : LanneviaBusinessObject
    {
    }
}
