/*
 * Chooses a status icon for a work order by exact match on the status text, loading an embedded
 * SVG from the WorkOrder status folder coloured with the two gradient colours. Pending and PrePend
 * share one file, Work Complete, PreResolve and Closed share completed.svg, and anything else
 * falls back to new.svg.
 */
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Work order model.
    /// </summary>
    public class WorkOrder : LanneviaBusinessObject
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
            // Matching is exact and case-sensitive, and null or unlisted text goes to default.
            switch (status)
            {
                case "In Progress":
                    // Each call constructs a new extension and image, and nothing is cached.
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.progress.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Pending":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.pend.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Work Complete":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.completed.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // This is spelled PrePend, not Incident's PrePending, so passing "PrePending" here
                // lands in default and shows new.svg.
                case "PrePend":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.pend.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Likewise this is PreResolve, not PreResolved, and it shows completed.svg like
                // Work Complete.
                case "PreResolve":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.completed.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Closed reuses completed.svg rather than a separate closed icon.
                case "Closed":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.completed.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                default:
                    // Default covers statuses with no dedicated icon here, such as "Resolved" or
                    // "Accept on Site", which both give new.svg.
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.WorkOrder.Status.new.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
            }
            // Every branch sets image, which C# definite assignment requires before the return.
            return image;
        }
    }
}
