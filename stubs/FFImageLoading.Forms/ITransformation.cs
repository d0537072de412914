// Stands in for FFImageLoading's ITransformation (package Xamarin.FFImageLoading).
namespace FFImageLoading.Work
{
    /// <summary>
    /// A change made to a picture after it is decoded.
    /// </summary>
    public interface ITransformation
    {
    }
}
