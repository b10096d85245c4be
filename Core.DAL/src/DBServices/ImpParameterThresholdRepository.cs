/*
 * Realm-backed repository for ParameterThreshold records that adds lookup by UUID to the shared
 * base operations.
 */
using Realms;
using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.DBServices
{
    public class ImpParameterThresholdRepository : ImpRepositoryBase<ParameterThreshold>
    {
        public ImpParameterThresholdRepository(Realm realm) : base(realm)
        {
        }

        /// <summary>
        /// A null from Get, meaning no realm or no match, is returned as is; otherwise the first
        /// threshold with that UUID is returned.
        /// </summary>
        public override ParameterThreshold FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }
    }
}
