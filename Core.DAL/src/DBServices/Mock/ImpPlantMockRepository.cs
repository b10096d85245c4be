/*
 * In-memory Plant repository that looks up plants by UUID in the shared MockDB list for Plant.
 */
using Core.DAL.DBModel;
using System;
using System.Collections.Generic;
using Core.Utility;

namespace Core.DAL.DBServices.Mock
{
    public class ImpPlantMockRepository : ImpMockBaseRepository<Plant>
    {
        /// <summary>
        /// Holds the same list instance that the base class keeps privately.
        /// </summary>
        private List<Plant> MockDb;
        public ImpPlantMockRepository()
        {
            MockDb = MockDB<Plant>.Instance.db;
        }

        /// <summary>
        /// List.Find returns null when nothing matches. Any exception raised during the search is
        /// logged and likewise gives null.
        /// </summary>
        public override Plant FindByUUID(string uuid)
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
