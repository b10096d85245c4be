/*
 * In-memory ParameterThreshold repository that looks up thresholds by UUID in the shared MockDB
 * list for ParameterThreshold.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility;
using System.Linq.Expressions;
using Realms;

namespace Core.DAL.DBServices.Mock
{
    public class ImpParameterThresholdMockRepository : ImpMockBaseRepository<ParameterThreshold>
    {
        /// <summary>
        /// Holds the same list instance that the base class keeps privately.
        /// </summary>
        private List<ParameterThreshold> MockDb;
        public ImpParameterThresholdMockRepository()
        {
            MockDb = MockDB<ParameterThreshold>.Instance.db;

        }

        /// <summary>
        /// List.Find gives null when no threshold matches. Any exception, such as one from a null
        /// element, is logged and also returns null.
        /// </summary>
        public override ParameterThreshold FindByUUID(string uuid)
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
