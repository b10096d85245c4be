/*
 * In-memory Producer repository that looks up producers by UUID in the shared MockDB list for
 * Producer.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility;

namespace Core.DAL.DBServices.Mock
{
    public class ImpProducerMockRepository : ImpMockBaseRepository<Producer>
    {
        /// <summary>
        /// Holds the same list instance that the base class keeps privately.
        /// </summary>
        private List<Producer> MockDb;
        public ImpProducerMockRepository()
        {
            MockDb = MockDB<Producer>.Instance.db;

        }

        /// <summary>
        /// List.Find returns null when nothing matches. Any exception raised during the search is
        /// logged and likewise gives null.
        /// </summary>
        public override Producer FindByUUID(string uuid)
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
