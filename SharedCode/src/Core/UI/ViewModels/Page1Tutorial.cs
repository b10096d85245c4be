namespace Core.UI.ViewModels
{
    /// <summary>
    /// Page keys of the first sensor tutorials, the same numbers as TutorialPages.
    /// </summary>
    public enum Page1Tutorial
    {
        ScanSr3 = (int)Core.UI.Scene.SR3Tutorials.TutorialPages.NewSensorPageTutorial,
    }
}
