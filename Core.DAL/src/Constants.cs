/*
 * Shared string constants: two temperature type keys and an assembly-internal demo project
 * identifier.
 */
namespace Core.DAL
{
	public class Constants
	{
		public const string cable_key = "temperature_type_cable";
		public const string body_key = "temperature_type_body";

		internal const string DemoProjectUUID = "cabde18e-15e2-4c6b-aac9-a62acfeb4b59";
	}
}
