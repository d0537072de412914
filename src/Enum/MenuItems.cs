/*
 * Three menu entries, Approval, Incident and Task, numbered 0 to 2.
 */
namespace iService.Enum
{
    public enum MenuItems
    {
        Approval, Incident, Task
    }
}
