namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Problem model.
    /// </summary>
    public class Problem : LanneviaBusinessObject
    {
    }
}
