/*
 * Six sizes numbered 0 to 5; XXLarge is the default.
 */
namespace iService.Enum
{
    public enum FontSize
    {
        XXLarge = 0,

        XLarge = 1,

        Large = 2,

        Heading = 3,

        Body = 4,

        Small = 5
    }
}
