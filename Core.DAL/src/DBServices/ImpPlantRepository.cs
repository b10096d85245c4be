using Core.DAL.DBModel;
using Realms;
using System.Linq;

namespace Core.DAL.DBServices
{
    /// <summary>
    /// Realm-backed repository for Plant records that adds lookup by UUID to the shared base
    /// operations.
    /// </summary>
    public class ImpPlantRepository : ImpRepositoryBase<Plant>
    {
        public ImpPlantRepository(Realm realm) : base(realm)
        {
        }

        public override Plant FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            // First cannot throw here, because Get returns null instead of an empty list and that
            // case has already returned.
            return entities.First();
        }
    }
}
