/*
 * In-memory ConcreteMix repository that looks up mixes by UUID in the shared MockDB list for
 * ConcreteMix.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Core.DAL.DBModel;
using Core.Utility;
using Realms;

namespace Core.DAL.DBServices.Mock
{
    public class ImpConcreteMixMockRepository : ImpMockBaseRepository<ConcreteMix>
    {
        /// <summary>
        /// Holds the same list instance that the base class keeps in its own private field.
        /// </summary>
        private List<ConcreteMix> MockDb;
        public ImpConcreteMixMockRepository()
        {
            MockDb = MockDB<ConcreteMix>.Instance.db;
        }

        /// <summary>
        /// List.Find returns null when nothing matches. Any exception, such as one from a null
        /// element, is logged and also gives null.
        /// </summary>
        public override ConcreteMix FindByUUID(string uuid)
        {
            try
            {
                return MockDb.Find(x => x.UUID == uuid);
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                return null;
            }
        }
    }
}
