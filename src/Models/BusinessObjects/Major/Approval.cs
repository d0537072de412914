/*
 * Approval adds no columns to the base model. StatusImage turns an approval status string into a
 * status icon drawn from an embedded SVG with a two-colour gradient.
 */
using FFImageLoading.Svg.Forms;
using iService.Helpers;
using SQLite;
using Xamarin.Forms;

namespace iService.Models.BusinessObjects.Major
{
    public class Approval : LanneviaBusinessObject
    {
        public static SvgImageSource StatusImage(string status, Color color1, Color color2)
        {
            // The match is exact and case-sensitive. Any other value, null included, falls to
            // default and gets the same waiting icon as "Waiting".
            switch (status)
            {
                case "Waiting":
                    // Each case builds a new extension and calls ProvideValue at once, so every
                    // call returns a fresh image source tinted with the two given colours.
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.Approval.Status.waiting.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Approved":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.Approval.Status.approved.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Abstained":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.Approval.Status.abstained.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                case "Denied":
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.Approval.Status.denied.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
                default:
                    return new GradientSvgImageResourceExtension()
                    {
                        Source = "Resources.Images.Approval.Status.waiting.svg",
                        FillColor1 = color1,
                        FillColor2 = color2
                    }.ProvideValue();
            }
        }
    }
}
