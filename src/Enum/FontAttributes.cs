/*
 * Four font attribute values; None is 0, hence the default.
 */
namespace iService.Enum
{
    public enum FontAttributes
    {
        None,

        Italic,

        Bold,

        Black
    }
}
