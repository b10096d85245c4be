/*
 * Realm-backed repository for ApprovedProducerMix records. Records are looked up by CompanyUuid
 * instead of by UUID.
 */
using System.Linq.Expressions;
using System;
using Realms;
using Core.DAL.DBModel;
using System.Linq;

namespace Core.DAL.DBServices
{
    public class ImpApprovedMixRepository : ImpRepositoryBase<ApprovedProducerMix>
    {
        public ImpApprovedMixRepository(Realm realm) : base(realm)
        {
        }

        /// <summary>
        /// Returns the first record whose CompanyUuid equals uuid. When Get finds no realm or no
        /// match it returns null rather than an empty sequence, and this method passes that null
        /// on.
        /// </summary>
        public ApprovedProducerMix FindByCompanyUuid(string uuid)
        {
            var entities = Get(entity => entity.CompanyUuid == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }

        /// <summary>
        /// Lookup by UUID is refused with NotSupportedException, so callers must go through
        /// FindByCompanyUuid.
        /// </summary>
        public override ApprovedProducerMix FindByUUID(string uuid)
        {
            throw new NotSupportedException();
        }
    }
}
