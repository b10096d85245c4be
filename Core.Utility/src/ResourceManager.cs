using Xamarin.Forms;

namespace Core.Utility
{
    /// <summary>
    /// The app's list and status icons by meaning, so screens do not spell out image file names.
    /// Each call returns a new image source for the bundled file.
    /// </summary>
    public static class ResourceManager
    {
        public static ImageSource GetIconOfChecked() => ImageSource.FromFile("all_checkboxcheckedicon.png");

        public static ImageSource GetIconOfUnchecked() => ImageSource.FromFile("all_checkboxuncheckedicon.png");

        public static ImageSource GetIconOfProducerListChecked() => ImageSource.FromFile("producerlist_checkedicon.png");

        public static ImageSource GetIconOfProducerListUnchecked() => ImageSource.FromFile("producerlist_uncheckedicon.png");

        public static ImageSource GetIconOfProject() => ImageSource.FromFile("all_projecticon.png");

        public static ImageSource GetIconOfProjectNotify() => ImageSource.FromFile("all_projectnotifyicon.png");

        public static ImageSource GetIconOfSection() => ImageSource.FromFile("all_sectionicon.png");

        public static ImageSource GetIconOfSectionNotify() => ImageSource.FromFile("all_sectionnotifyicon.png");

        public static ImageSource GetIconOfThreshold() => ImageSource.FromFile("all_thresholdicon.png");

        /// <summary>
        /// The "more actions" icon at the right of a list row.
        /// </summary>
        public static ImageSource GetIconOf3dotMenu() => ImageSource.FromFile("all_3dotmenuicon.png");

        /// <summary>
        /// The mix truck icon; calibrated mixes get the filled one.
        /// </summary>
        public static ImageSource GetIconOfMix(bool isCalibrated) =>
            ImageSource.FromFile(isCalibrated ? "all_mixtruckicon.png" : "all_mixtruckiconempty.png");

        public static ImageSource GetIconOfMapMarker() => ImageSource.FromFile("all_mapmarkericon.png");

        #region Signal strength
        public static ImageSource GetIconOfStrongSignal() => ImageSource.FromFile("signal_strongicon.png");

        public static ImageSource GetIconOfMediumSignal() => ImageSource.FromFile("signal_mediumicon.png");

        public static ImageSource GetIconOfWeakSignal() => ImageSource.FromFile("signal_weakicon.png");

        public static ImageSource GetIconOfNoSignal() => ImageSource.FromFile("signal_noneicon.png");

        public static ImageSource GetIconOfSmartBoosterStrongSignal() => ImageSource.FromFile("booster_signal_strongicon.png");

        public static ImageSource GetIconOfSmartBoosterMediumSignal() => ImageSource.FromFile("booster_signal_mediumicon.png");

        public static ImageSource GetIconOfSmartBoosterWeakSignal() => ImageSource.FromFile("booster_signal_weakicon.png");

        public static ImageSource GetIconOfSmartBoosterNoSignal() => ImageSource.FromFile("booster_signal_noneicon.png");
        #endregion
    }
}
