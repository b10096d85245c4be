/*
 * Realm-backed repository for Gradient records that adds lookup by UUID to the shared base
 * operations.
 */
using Realms;
using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.DBServices
{
    public class ImpGradientRepository : ImpRepositoryBase<Gradient>
    {
        public ImpGradientRepository(Realm realm): base(realm)
        {
        }

        /// <summary>
        /// Get returns null for no realm or no match, and that null is returned; otherwise the
        /// first matching gradient comes back.
        /// </summary>
        public override Gradient FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }
    }
}
