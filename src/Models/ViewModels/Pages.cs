/*
 * Data for one intro carousel page: an animation and three text lines.
 */
using Lottie.Forms;

namespace iService.Models.ViewModels
{
    public class Pages
    {
        public AnimationView AnimationView { get; set; }
        public string Label1 { get; set; }
        public string Label2 { get; set; }
        public string Label3 { get; set; }
    }
}
