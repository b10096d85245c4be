/*
 * In-memory Gradient repository that finds gradients by UUID through the base Get over the shared
 * MockDB list.
 */
using System.Collections.Generic;
using Core.DAL.DBModel;
using System.Linq;
using Core.Utility;
using System.Linq.Expressions;
using Realms;

namespace Core.DAL.DBServices.Mock
{
    public class ImpGradientMockRepository : ImpMockBaseRepository<Gradient>
    {
        private List<Gradient> MockDb;
        public ImpGradientMockRepository()
        {
            MockDb = MockDB<Gradient>.Instance.db;

        }

        /// <summary>
        /// The in-memory Get returns an empty list rather than null when nothing matches, so
        /// FirstOrDefault is what yields null here.
        /// </summary>
        public override Gradient FindByUUID(string uuid)
        {
            var entities = Get(entity => entity.UUID == uuid);
            if (entities == null) { return null; }

            return entities.FirstOrDefault();
        }
    }
}
