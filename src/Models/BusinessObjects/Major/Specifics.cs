namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Specific model.
    /// </summary>
    public class Specifics : LanneviaBusinessObject
    {
    }
}
