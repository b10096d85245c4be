/*
 * Base sensor type whose only state is DeviceIsIn, which starts as None.
 */
namespace Core.BLE.Models
{
	public abstract class GTBLESensor
	{
		public enum ScopeTypes
		{
			None = 0,
			ExcludedByProject = 1,
			IncludedBySection = 2,
			IncludedByApp = 3
		}

		public ScopeTypes DeviceIsIn { get; set; }
	}
}
