/*
 * Realm-backed repository for Project records that adds lookup by UUID to the shared base
 * operations.
 */
using Realms;
using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.DBServices
{
    public class ImpProjectRepository : ImpRepositoryBase<Project>
    {
        public ImpProjectRepository(Realm realm) : base(realm)
        {
        }

        /// <summary>
        /// A null from Get, meaning no realm or no match, gives null; otherwise the first project
        /// with that UUID is returned.
        /// </summary>
        public override Project FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }

    }
}
