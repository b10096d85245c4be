/*
 * Realm-backed repository for LocalImage records that has no UUID lookup and instead resolves
 * thread-safe references into its realm.
 */
using System;
using Realms;
using Core.DAL.DBModel;

namespace Core.DAL.DBServices
{
    public class ImpLocalImageRepository:ImpRepositoryBase<LocalImage>
    {
        public ImpLocalImageRepository(Realm realm) : base(realm)
        {
        }

        public override LocalImage FindByUUID(string uuid)
        {
            throw new NotSupportedException();   
        }

        /// <summary>
        /// Turns a reference captured on another thread into a live object of this repository's
        /// realm, so the image can be used on this realm's thread.
        /// </summary>
        public LocalImage ResolveReference(ThreadSafeReference.Object<LocalImage> imageReference)
        {
            return _realm.ResolveReference(imageReference);
        }


    }
}
