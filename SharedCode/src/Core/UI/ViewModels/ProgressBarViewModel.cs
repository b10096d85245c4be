/*
 * Drives an indeterminate scanning animation on a ProgressBar given to the constructor; both
 * methods need that bar.
 */
using Core.Authentication.Model;
using Core.Utility;
using System;
using Xamarin.Forms;


namespace Core.UI.ViewModels
{
    public class ProgressBarViewModel : AuthorizedViewModelBase
    {
        public ProgressBar ScanningBar { get; private set; }

        public ProgressBarViewModel(ContentPage page, ProgressBar scanBar = null) : base(page)
        {
            ScanningBar = scanBar;
        }

        public void StartScanningBar()
        {
            // Repeats endlessly because the repeat callback always returns true; each 1000 ms run
            // eases Progress from 0 to 1.
            ScanningBar.Animate("StartScan", arg => ScanningBar.Progress = arg,
                    0, 1000, Easing.CubicInOut, null, () => true);

        }

        public void StopScanningBar()
        {
            // Resets progress to zero at once, then aborts the named animation.
            if (ScanningBar.AnimationIsRunning("StartScan"))
            {
                ScanningBar.ProgressTo(0, 0, null);
                ScanningBar.AbortAnimation("StartScan");
            }
        }
    }
}
