/*
 * Chooses the status icon for an incident. StatusImage matches the status text against a fixed set
 * of strings and loads the matching embedded SVG through GradientSvgImageResourceExtension,
 * painting it with the two gradient colours given. Several statuses share one file, and anything
 * unmatched gets new.svg.
 */
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
    /// <summary>
    /// Business object Incident model.
    /// </summary>
    public class Incident : LanneviaBusinessObject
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
            // A string switch compares ordinally and case-sensitively, so "pending" or "In
            // progress" fall through to default, and a null status also reaches default.
            switch (status)
            {
                case "Accept on Site":
                    // Each call builds a fresh extension and image, and nothing is cached between
                    // calls.
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.acceptonsite.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Remote acceptance and on-site acceptance use different icons, unlike the Pre
                // statuses below, which reuse the file of their later state.
                case "Accept Remote":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.acceptremote.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Drive to Site":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.drive.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Arrive on Site":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.arrive.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "In Progress":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.progress.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Pending":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.pend.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Resolved":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.resolved.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // PrePending shows the same pend.svg as Pending, so the two cannot be told apart
                // by icon.
                case "PrePending":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.pend.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // PreResolved, Resolved and Closed all map to resolved.svg.
                case "PreResolved":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.resolved.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                case "Closed":
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.resolved.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
                // Default covers null, empty and any unlisted text, so "Cancelled" or "Accept on
                // site" with a lowercase s both give new.svg.
                default:
                    image = new GradientSvgImageResourceExtension
                    {
                        Source = "Resources.Images.Incident.Status.new.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                    break;
            }
            // Every branch assigns image, which C# definite assignment requires before this
            // return.
            return image;
        }
    }
}
