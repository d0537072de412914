/*
 * Declares OrientationMessage as a class with no members of its own.
 */
namespace iService.Models
{
#pragma warning disable 1591
    public class OrientationMessage
    {

    }
}
