/*
 * Registers the ten DBModel classes as Realm's default schema types through
 * RealmSchema.AddDefaultTypes.
 */
using System;

internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        Realms.Schema.RealmSchema.AddDefaultTypes(new Type[] { typeof(Core.DAL.DBModel.ApprovedProducerMix), typeof(Core.DAL.DBModel.Gradient), typeof(Core.DAL.DBModel.ConcreteMix), typeof(Core.DAL.DBModel.LocalImage), typeof(Core.DAL.DBModel.ParameterThreshold), typeof(Core.DAL.DBModel.Plant), typeof(Core.DAL.DBModel.Producer), typeof(Core.DAL.DBModel.Project), typeof(Core.DAL.DBModel.Section), typeof(Core.DAL.DBModel.Sensor) });
    }
}
