using Core.DAL.DBModel;
using Realms;
using System.Linq;

namespace Core.DAL.DBServices
{
    /// <summary>
    /// Realm-backed repository for Producer records that adds lookup by UUID to the shared base
    /// operations.
    /// </summary>
    public class ImpProducerRepository : ImpRepositoryBase<Producer>
    {
        public ImpProducerRepository(Realm realm) : base(realm)
        {
        }

        /// <summary>
        /// A null from Get, meaning no realm or no match, gives null; otherwise the first producer
        /// with that UUID is returned.
        /// </summary>
        public override Producer FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }
    }
}
