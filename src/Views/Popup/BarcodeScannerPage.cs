/*
 * Shows a full-screen camera barcode scanner popup and reports the outcome through MessagingCenter
 * under the ScanConfigurationItem message. A successful scan sends the scanned text, and Cancel
 * sends an empty string. After either one, scanning is switched off and the page removes itself
 * from the popup stack. The scanner view is shared by the scan callback, the cancel handler and
 * both torch controls, which flip its IsTorchOn state.
 */
using FFImageLoading.Forms;
using iService.Controls;
using iService.Enum;
using iService.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using iService.Helpers;

namespace iService.Views.Popup
{
    public class BarcodeScannerPage : PopupPage
    {
        readonly ZXingScannerView _zXing;
        readonly CachedImage _flash;

        public BarcodeScannerPage() : base()
        {
            BackgroundColor = new Color(0, 0, 0, 0.9);
            Padding = new Thickness(20);
            IsAnimationEnabled = true;
            
            // TryHarder trades decode speed for a better chance of reading difficult codes.
            _zXing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView",
                IsScanning = true,
                Options = new MobileBarcodeScanningOptions
                {
                    AutoRotate = true,
                    TryHarder = true
                }
            };
            _zXing.OnScanResult += _zXing_OnScanResult;

            // ShowFlashButton copies the torch state once, at construction, and later torch
            // changes do not update it.
            var overlay = new ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                AutomationId = "zxingDefaultOverlay",
                ShowFlashButton = _zXing.IsTorchOn,
            };
            overlay.FlashButtonClicked += (sender, e) => _zXing.IsTorchOn = !_zXing.IsTorchOn;
            
            var cancel = new CustomButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ButtonType = ButtonType.Light,
                Text = AppResources.Cancel,
                WidthRequest = 100,
                Margin = new Thickness(0, 0, 0, 10)
            };

            _flash = new CachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 45,
                WidthRequest = 45,
                Aspect = Aspect.AspectFit,
                Source = new SvgImageResourceExtension() { Source = "Resources.Images.General.flash_off.svg" }.ProvideValue() as ImageSource
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // A tap first shrinks the icon to 95% and fades it to half opacity over 100 ms. It
            // then toggles the torch, swaps in the matching on or off icon, and restores full size
            // and opacity, so the press gives visible feedback.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await Task.WhenAll(
                    _flash.ScaleTo(0.95, 100),
                    _flash.FadeTo(0.5, 100)
                ).ConfigureAwait(false);

                _zXing.IsTorchOn = !_zXing.IsTorchOn;
                _flash.Source = _zXing.IsTorchOn ?
                    new SvgImageResourceExtension() { Source = "Resources.Images.General.flash_on.svg" }.ProvideValue() as ImageSource :
                    new SvgImageResourceExtension() { Source = "Resources.Images.General.flash_off.svg" }.ProvideValue() as ImageSource;

                await Task.WhenAll(
                    _flash.ScaleTo(1, 100),
                    _flash.FadeTo(1, 100)
                ).ConfigureAwait(false);
            };
            _flash.GestureRecognizers.Add(tapGestureRecognizer);

            cancel.Clicked += Cancel_Clicked;

            // Children added without a row or column all share the single cell, stacking the
            // camera, then the overlay, then the buttons on top.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Three equal columns put Cancel in the middle and the flash icon on the right; the
            // empty left column keeps Cancel centred.
            var buttons = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                RowDefinitions =
                {
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            buttons.Children.Add(cancel, 1, 0);
            buttons.Children.Add(_flash, 2, 0);

            grid.Children.Add(_zXing);
            grid.Children.Add(overlay);
            grid.Children.Add(buttons);

            Content = grid;
        }

        /// <summary>
        /// The result is handled in an async callback on the main thread; an exception during
        /// popup removal is not observed by a caller.
        /// </summary>
        void _zXing_OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Several results can arrive before scanning stops. This check runs on the main
                // thread, so only the first result sends a message and closes the page.
                if (!_zXing.IsScanning)
                    return;

                _zXing.IsScanning = false;

                // The scanned text is passed as the sender, so subscribers registered for string
                // senders on this message receive it.
                MessagingCenter.Send(result.ToString(), "ScanConfigurationItem");

                await PopupNavigation.Instance.RemovePageAsync(this, true);
            });
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Turning scanning off first makes any result callback still queued for the main
            // thread return early, so a scan message cannot follow Cancel.
            _zXing.IsScanning = false;

            // An empty string on the same message stands for no scanned value.
            MessagingCenter.Send(string.Empty, "ScanConfigurationItem");
            

            await PopupNavigation.Instance.RemovePageAsync(this, true);
        }
    }
}
