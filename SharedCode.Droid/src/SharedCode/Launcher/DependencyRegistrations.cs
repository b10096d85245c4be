// The Android implementations that shared code gets through DependencyService.Get.
using Xamarin.Forms;

[assembly: Dependency(typeof(SharedCode.Utility.Services.Localize))]
[assembly: Dependency(typeof(SharedCode.Utility.Services.Droid.StatusBar))]
