/*
 * Declares one parameterless CloseApp method for a platform to implement.
 */
namespace iService.Interfaces
{
    public interface ICloseApplication
    {
        void CloseApp();
    }
}
