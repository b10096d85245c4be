/*
 * In-memory Project repository that looks up projects by UUID in the shared MockDB list for
 * Project.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility;

namespace Core.DAL.DBServices.Mock
{
    public class ImpProjectMockRepository : ImpMockBaseRepository<Project>
    {
        /// <summary>
        /// Holds the same list instance that the base class keeps privately.
        /// </summary>
        private List<Project> MockDb;
        public ImpProjectMockRepository()
        {
            MockDb = MockDB<Project>.Instance.db;
        }

        /// <summary>
        /// List.Find returns null when nothing matches. Any exception raised during the search is
        /// logged and likewise gives null.
        /// </summary>
        public override Project FindByUUID(string uuid)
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
