/*
 * Four entry kinds; Default is 0 and the default value.
 */
namespace iService.Enum
{
    public enum EntryType
    {
        Default,

        Password,

        Email,

        PhoneNumber
    }
}
