namespace Core.Utility
{
    /// <summary>
    /// Which app build is running (GlobalValues.App). SmartRock is the default build, so it takes
    /// the value 0 that default(AppType) gives. The number is sent to the server as the app type,
    /// and the name is matched case-insensitively against a company's allowed apps.
    /// Names that differ from another member only by case (Smartrock, Evravel) are the same app;
    /// they are declared in the order that makes ToString() give "SmartRock" and "EvraVel".
    /// </summary>
    public enum AppType
    {
        Smartrock = 0,
        SmartRock = Smartrock,
        SmartConcrete = 1,
        EvraVel = 2,
        Evravel = EvraVel,
        /// <summary>
        /// The sync code's names for the SmartRock and SmartConcrete builds: it picks the
        /// smartrock (SR) and smartconcrete (SC) sync and transfer paths by them. SmartSenor and
        /// SmartSensor (the sync models' and walkthrough's names) are SmartRock, BlueApp is EvraVel.
        /// </summary>
        SmartResponse = SmartRock,
        SmartCast = SmartConcrete,
        BluRock = 5,
        SmartSenor = SmartRock,
        SmartConcreteQA = 7,
        PrecisionCollect = 8,
        QC = 9,
        SDL = 10,
        Standard = 11,
        Classic = 12,
        SmartHub = 13,
        corpus = 14,
        SmartCompactor = 15,
        Strength = 16,
        Strength_and_Maturity = 17,
        SmartRockHumidity = 18,
        SmartRockHumidity2 = 19,
        BoosterSensor = 20,
        Booster = 21,
        FieldTool = 22,
        Connect = 23,
        IoTConnect = 24,
        LannelorScan = 25,
        LoveSponge_iOS = 26,
        SmartSensor = SmartRock,
        BlueApp = EvraVel,
        CementSensor = 29,

        /// <summary>
        /// Not an app: asks the scanning code to use the running app's own filters.
        /// </summary>
        AllApps = 100,
    }
}
