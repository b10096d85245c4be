using System;
using System.IO;
using Core.Utility;
using Core.Utility.Services;
using Xunit;

// The app keeps its services and settings in process-wide statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Registers the services the app's head would register, on an in-memory store and a fresh
    /// data folder, before a test runs the app's own code.
    /// </summary>
    public static class TestSetup
    {
        public static string DataFolder { get; private set; }

        public static void Services()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "apptests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            System.Environment.SetEnvironmentVariable("APP_DATA_DIR", DataFolder);
            ServiceLocator.RegisterService<ILocalStorage>(new LocalStorageMock());
            ServiceLocator.RegisterService<IDeviceInformation>(new TestDevice());
            ServiceLocator.RegisterService<IAppInfo>(new TestDevice());
        }
    }

    public class TestDevice : IDeviceInformation, IAppInfo
    {
        public string Model => "test";
        public string Version => "13";
        public string Platform => "Android";
        public string DeviceType => "Phone";
        public string DeviceUUID => "device-1";
        public bool IsAndroid => true;
        public string AppVersion => "1.0";
        public int TargetSDKVersion => 33;
    }
}
