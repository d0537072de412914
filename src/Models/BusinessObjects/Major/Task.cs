/*
 * Chooses a status icon for a task by matching the status text exactly and loading an embedded SVG
 * from the Task status folder, filled with the two gradient colours passed in. PreHold and
 * PreClosed reuse the On Hold and Closed files, and every other value falls back to new.svg.
 */
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Task model.
    /// </summary>
    public class Task : LanneviaBusinessObject
    {
        /// <summary>
        /// Get Image with Gradient Colors based on Business Object status.
        /// </summary>
        /// <param name="status">Business Object status.</param>
        /// <param name="color1">First Gradient Color.</param>
        /// <param name="color2">Second Gradient Color.</param>
        /// <returns>SvgImageSource for <see cref="Status"/></returns>
        public static SvgImageSource StatusImage(string status, Color color1, Color color2)
        {
            SvgImageSource image;
            // Matching is exact and case-sensitive, so "on hold" or a null status go to default.
            switch (status)
            {
                case "Acknowledged":
                    // A new extension and SvgImageSource are created on every call.
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.acknowledged.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Task uses inprogress.svg in its own folder, not the progress.svg name that
                // Incident and WorkOrder use.
                case "In Progress":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.inprogress.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "On Hold":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.hold.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // The file here is close.svg, while Incident and WorkOrder name their closed icons
                // differently.
                case "Closed":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.close.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // PreHold has no file of its own and shows hold.svg, the same as On Hold.
                case "PreHold":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.hold.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // PreClosed likewise shares close.svg with Closed.
                case "PreClosed":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.close.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Anything unlisted, including Incident values such as "Pending", gets new.svg.
                default:
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Task.Status.new.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
            }
            return image;
        }
    }
}
