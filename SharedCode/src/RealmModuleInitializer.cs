/// <summary>
/// Registers these ten model classes with Realm's default schema through
/// RealmSchema.AddDefaultTypes; Initialize should run before a realm relying on that default schema
/// is opened.
/// </summary>
internal class RealmModuleInitializer
{
    public static void Initialize ()
    {
      Realms.Schema.RealmSchema.AddDefaultTypes(new[] {
	typeof(Core.DAL.DBModel.ApprovedProducerMix),
	typeof(Core.DAL.DBModel.Gradient),
	typeof(Core.DAL.DBModel.ConcreteMix),
	typeof(Core.DAL.DBModel.LocalImage),
	typeof(Core.DAL.DBModel.ParameterThreshold),
	typeof(Core.DAL.DBModel.Plant),
	typeof(Core.DAL.DBModel.Producer),
	typeof(Core.DAL.DBModel.Project),
	typeof(Core.DAL.DBModel.Section),
	typeof(Core.DAL.DBModel.Sensor),
});
    }
}
