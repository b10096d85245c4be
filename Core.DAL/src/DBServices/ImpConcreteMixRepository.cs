/*
 * Realm-backed repository for ConcreteMix records that adds lookup by UUID on top of the shared
 * base operations.
 */
using System.Linq.Expressions;
using Realms;
using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.DBServices
{
    public class ImpConcreteMixRepository : ImpRepositoryBase<ConcreteMix>
    {
        public ImpConcreteMixRepository(Realm realm) : base(realm)
        {
        }

        /// <summary>
        /// Null from Get means either no realm or no match, and both give null here; otherwise the
        /// first match is returned.
        /// </summary>
        public override ConcreteMix FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);

            if (entities == null) { return null; }
            return entities.FirstOrDefault();
        }
    }
}
