using System;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Core.Utility.Views;
using Core.Utility;

[assembly: ExportRenderer(typeof(QRCodeView), typeof(SharedCode.Utility.CustomRender.Droid.QRCodeScanner))]
namespace SharedCode.Utility.CustomRender.Droid
{
    /// <summary>
    /// Shows a camera preview and reports the first QR code found to the shared QRCodeView.
    /// </summary>
    public class QRCodeScanner : ViewRenderer<QRCodeView, Android.Views.View>, Detector.IProcessor, ISurfaceHolderCallback
    {

        private QRCodeView view;
        private SurfaceView surfaceView;
        private BarcodeDetector barcodeDetector;
        private string str_previous_scanned = "";
        private volatile bool scanning = true;

        CameraSource cameraSource;

        public QRCodeScanner(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<QRCodeView> e)
        {
            // The native control is built only once, and later element changes are ignored.
            if (Control == null)
            {
                //Element is coming from Shared code
                view = e.NewElement;

                //Calculate the Constraints of the Surface View
                //Bind the Surface View with the Droid Control
                surfaceView = new SurfaceView(Context);
                // Fixes the surface buffer at 300 by 300 pixels regardless of layout size.
                surfaceView.Holder.SetFixedSize(300, 300);
                // Draws the surface above the window so the preview is not hidden behind it.
                surfaceView.SetZOrderOnTop(true);
                SetNativeControl(surfaceView);

                //Setup Properties of Barcode Scanner
                //Setup the Camera and preview Area
                barcodeDetector = new BarcodeDetector.Builder(Context).SetBarcodeFormats(BarcodeFormat.QrCode).Build();
                cameraSource = new CameraSource.Builder(Context, barcodeDetector).SetAutoFocusEnabled(true).Build();

                //Identify Layout Changes
                UpdateLayout();

                //Add the event for the btn or listener
                surfaceView.Holder.AddCallback(this);
                view.StartScan += StartScanning;
                view.StopScan += StopScanning;

                //Bind the Native With the Barcode Detector to get the live update of Barcode
                barcodeDetector.SetProcessor(this);
            }
        }

        private void StopScanning(object sender, EventArgs e)
        {
            //Stop the BarCode Reader
            scanning = false;
        }

        private void StartScanning(object sender, EventArgs e)
        {
            //Restart the Barcode Reader
            barcodeDetector.SetProcessor(this);
            scanning = true;
        }

        public void ReceiveDetections(Detector.Detections detections)
        {


            SparseArray barcodes = detections.DetectedItems;

            if (scanning && barcodes != null && barcodes.Size() > 0)
            {
                // Only the first barcode in a batch is reported. Clearing the flag ends this
                // scan, and StartScanning resumes it.
                str_previous_scanned = ((Barcode)barcodes.ValueAt(0)).DisplayValue;
                view.Scanned(str_previous_scanned);

                scanning = false;
            }



        }

        /// <summary>
        /// Detector.IProcessor callback; nothing is held here to free.
        /// </summary>
        public void Release()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                barcodeDetector?.Release();
            }
            base.Dispose(disposing);
        }

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
        {
        }

        /// <summary>
        /// Preview starts once the surface exists and stops when the surface is destroyed.
        /// </summary>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            try
            {
                //Assign the Surface View to Camera Resource to bind the holder view
                cameraSource.Start(surfaceView.Holder);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Debug(ex);
            }
            catch (Java.IO.IOException ex)
            {
                Logger.Debug(ex);
            }
            catch (Java.Lang.RuntimeException ex)
            {
                Logger.Debug(ex);
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            cameraSource.Stop();
        }
    }

}
