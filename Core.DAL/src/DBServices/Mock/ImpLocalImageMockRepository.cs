/*
 * In-memory LocalImage repository that looks up images by UUID in the shared MockDB list for
 * LocalImage.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;

namespace Core.DAL.DBServices.Mock
{
    public class ImpLocalImageMockRepository:ImpMockBaseRepository<LocalImage>
    {
        private List<LocalImage> MockDb;
        public ImpLocalImageMockRepository():base()
        {
            MockDb = MockDB<LocalImage>.Instance.db;

        }


        /// <summary>
        /// Returns null when no image has the UUID. Any exception is swallowed without logging and
        /// also gives null.
        /// </summary>
        public override LocalImage FindByUUID(string uuid)
        {
            try
            {
                return MockDb.Find(x => x.UUID == uuid);
            }catch(Exception)
            {
                return null;
            }
        }
    }
}
