/*
 * Lets its Content be scaled by a pinch and moved by a pan. Both gestures end in ClampTranslation,
 * which keeps the translation inside the area the scaled view can cover. _xOffset and _yOffset
 * hold the translation where the last gesture ended, so each pan continues from there.
 */
using System;
using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Holds one view (Content) that can be zoomed with a pinch (1x to 4x) and moved with a pan
    /// while zoomed. The content never leaves the container's bounds.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        const double MaxScale = 4;
        double _currentScale = 1;
        double _startScale = 1;
        double _xOffset;
        double _yOffset;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
            {
                return;
            }

            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = Content.Scale;
                    // Anchoring at the top-left corner makes scaling grow right and down, which
                    // the 0 to -size*(scale-1) bounds in ClampTranslation rely on.
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // Adds the pinch step, weighted by the starting scale, and clamps to 1..4.
                    // With _currentScale 1 and _startScale 1, e.Scale 1.1 gives 1.1, while e.Scale
                    // 0.5 gives 0.5, which is raised to 1.
                    _currentScale = Math.Max(1, Math.Min(MaxScale, _currentScale + (e.Scale - 1) * _startScale));
                    Content.Scale = _currentScale;
                    ClampTranslation(Content.TranslationX, Content.TranslationY);
                    break;
                case GestureStatus.Completed:
                    _xOffset = Content.TranslationX;
                    _yOffset = Content.TranslationY;
                    break;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null || Content.Scale <= 1)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX and TotalY count from the start of this pan, so the offset stored at
                    // the end of the last gesture is added.
                    ClampTranslation(_xOffset + e.TotalX, _yOffset + e.TotalY);
                    break;
                case GestureStatus.Completed:
                    _xOffset = Content.TranslationX;
                    _yOffset = Content.TranslationY;
                    break;
            }
        }

        /// <summary>
        /// Limits each axis to [-size*(scale-1), 0]. With Width 300 and Scale 2, X ranges from -300
        /// to 0, so neither edge of the 600-wide view moves inward past the original 300-wide area.
        /// At Scale 1 both limits are 0.
        /// </summary>
        void ClampTranslation(double x, double y)
        {
            var minX = -Content.Width * (Content.Scale - 1);
            var minY = -Content.Height * (Content.Scale - 1);
            Content.TranslationX = Math.Min(0, Math.Max(minX, x));
            Content.TranslationY = Math.Min(0, Math.Max(minY, y));
        }
    }
}
