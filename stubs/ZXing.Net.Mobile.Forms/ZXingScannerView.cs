// Stands in for ZXing.Net.Mobile's ZXingScannerView (package ZXing.Net.Mobile.Forms). The camera is
// the device: when scanning starts, the view reads the newest picture in the folder "Camera" of the
// device folder (environment variable ISERVICE_DEVICE_FOLDER, else "iService-device" in the temp
// folder) with ZXing.Net and reports the barcode it finds.
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Handles a barcode read by the scanner.
    /// </summary>
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// A camera view that reads barcodes while <see cref="IsScanning"/> is set.
    /// </summary>
    public class ZXingScannerView : View
    {
        /// <summary>
        /// Whether the camera reads barcodes; setting it starts a scan.
        /// </summary>
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool),
            typeof(ZXingScannerView), false, propertyChanged: (view, oldValue, newValue) =>
            {
                if ((bool)newValue)
                {
                    Device.BeginInvokeOnMainThread(((ZXingScannerView)view).Scan);
                }
            });

        /// <summary>
        /// Raised with each barcode read.
        /// </summary>
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// Whether the camera reads barcodes; setting it starts a scan.
        /// </summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>
        /// How barcodes are read.
        /// </summary>
        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>
        /// Whether the camera light is on.
        /// </summary>
        public bool IsTorchOn { get; set; }

        /// <summary>
        /// The last barcode read.
        /// </summary>
        public Result Result { get; private set; }

        /// <summary>
        /// Reads the newest camera picture and reports its barcode if it has one and the view is
        /// still scanning.
        /// </summary>
        private void Scan()
        {
            var folder = Environment.GetEnvironmentVariable("ISERVICE_DEVICE_FOLDER");
            var camera = new DirectoryInfo(Path.Combine(string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "iService-device") : folder, "Camera"));
            var picture = camera.Exists ? camera.GetFiles().OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault() : null;
            if (picture == null || !IsScanning)
            {
                return;
            }

            using (var decoded = SKBitmap.Decode(picture.FullName))
            using (var bitmap = decoded?.Copy(SKColorType.Bgra8888))
            {
                if (bitmap == null)
                {
                    return;
                }

                var reader = new BarcodeReaderGeneric { AutoRotate = Options?.AutoRotate ?? false };
                reader.Options.TryHarder = Options?.TryHarder ?? false;
                var result = reader.Decode(new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
                if (result == null)
                {
                    return;
                }

                Result = result;
                OnScanResult?.Invoke(result);
            }
        }
    }
}
