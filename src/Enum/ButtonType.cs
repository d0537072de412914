/*
 * Three button styles; Light is 0, hence the default.
 */
namespace iService.Enum
{
    public enum ButtonType
    {
        Light,
        Dark,
        Orange
    }
}
