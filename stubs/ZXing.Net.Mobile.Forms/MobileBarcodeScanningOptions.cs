// Stands in for ZXing.Net.Mobile's MobileBarcodeScanningOptions (package ZXing.Net.Mobile): how the
// scanner reads barcodes.
namespace ZXing.Mobile
{
    /// <summary>
    /// How the scanner reads barcodes; unset means off.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Whether the picture is also read turned by 90 degrees.
        /// </summary>
        public bool? AutoRotate { get; set; }

        /// <summary>
        /// Whether more time is spent looking for a barcode.
        /// </summary>
        public bool? TryHarder { get; set; }
    }
}
