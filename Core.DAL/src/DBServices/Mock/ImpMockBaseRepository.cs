/*
 * In-memory implementation of IRepository backed by the process-wide list MockDB<T>.Instance.db,
 * so every repository of the same T shares one list. The transaction methods do nothing and always
 * succeed, and commit flags are ignored. Unlike the Realm version, Get returns an empty list
 * rather than null when nothing matches. Subclasses supply only FindByUUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Realms;
using Core.DAL.DBModel;
using Core.Utility;

namespace Core.DAL.DBServices.Mock
{
    public abstract class ImpMockBaseRepository<T> : IRepository<T> where T : IEntity
    {
       /// <summary>
       /// This is the same list that subclasses fetch into their own MockDb fields.
       /// </summary>
       private List<T> MockDb;
       
        public ImpMockBaseRepository()
        {
            MockDb = MockDB<T>.Instance.db;

        }

        public IEnumerable<T> All => MockDb;


        /// <summary>
        /// Appends without any duplicate check and stamps only CreatedAt, leaving EditedAt as it
        /// was.
        /// </summary>
        public bool Add(T entity, bool commit=true)
        {
            
                try
                {
                    var timeNowStamp = DateTimeTool.GetUTCDateTimeStampInSecond();
                    entity.CreatedAt = timeNowStamp;
                    MockDb.Add(entity);

                    return true;
                }
                catch(Exception e)
                {
                    Logger.Debug(e);
                    return false;
                }
        }

        /// <summary>
        /// Always materialises a list, which is empty but never null when the filter matches
        /// nothing.
        /// </summary>
        public IEnumerable<T> Get(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null)
        {
            IEnumerable<T> elements = null;

            var dbQuery = MockDb.AsQueryable();
            if (filter != null)
            {
               dbQuery = dbQuery.Where(filter);

            }
            if (orderBy != null)
            {
                elements = orderBy(dbQuery).ToList();
            }
            else
            {
                elements = dbQuery.ToList();
            }

            return elements;

        }

        /// <summary>
        /// Returns a lazy query over the shared list, so it reflects later changes to the list when
        /// enumerated.
        /// </summary>
        public IQueryable<T> GetQueryResult(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null)
        {
            var dbQuery = MockDb.AsQueryable();

            if (filter != null)
            {
                dbQuery = dbQuery.Where(filter);
            }
            if (orderBy != null)
            {
                return orderBy(dbQuery);
            }

            return dbQuery;
        }

        public void linkEntityToRealm(T entity, Realm realm, ref Transaction currentTransaction)
        {
        }

        /// <summary>
        /// Empties the shared list, which clears the data for every repository of T at once.
        /// </summary>
        public void CleanDB()
        {
            MockDb.Clear();
        }

        /// <summary>
        /// Appends the entity to the shared list; the realm and transaction arguments are not used.
        /// </summary>
        public void LinkEntityToRealm(T entity, Realm realm, ref Transaction currentTransaction)
        {
            try
            {
                MockDb.Add(entity);
            }
            catch(Exception e)
            {
                Logger.Debug(e);
            }
        }

        /// <summary>
        /// Copies primitive fields from entity onto realmEntity through VersusTool. Any failure is
        /// logged and otherwise ignored.
        /// </summary>
        public void CopyEntityToRealmEntity(T entity, T realmEntity)
        {
            try
            {
                VersusTool<T, T>.CopyPrimitiveFields(entity, realmEntity);
            }
            catch(Exception e)
            {
                Logger.Debug(e);
            }
        }

        

        /// <summary>
        /// Removes the first element that Equals the entity and returns false when none is present.
        /// </summary>
        public bool Delete(T entity, bool commit = true)
        {
            return MockDb.Remove(entity);
        }

        public bool Delete(Expression<Func<T, bool>> filter = null, bool commit = true)
        {
            return true;
        }

        public bool Update(T entity, bool commit=true)
        {
            try
            {
                var result = MockDb.Find(x => x.UUID == entity.UUID);

                result = entity;
                result.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                return true;
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        /// <summary>
        /// If no element has the UUID and T is a class, Find returns null and setting IsDeleted
        /// throws. That exception is caught, logged and reported as false.
        /// </summary>
        public bool MarkDeleted(T entity, bool commit=true)
        {
            try
            {
                var result = MockDb.Find(x => x.UUID == entity.UUID);
                result.IsDeleted = true;
                return true;
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }

        /// <summary>
        /// Transactions have no effect here, so the Realm repositories' start, commit and cancel
        /// sequence runs through while always reporting success.
        /// </summary>
        public bool StartTransaction(ref Transaction currentTransaction)
        {
            return true;
        }

        public bool CommitTransaction()
        {
           return true;
        }

        public bool CancelTransaction()
        {
            return true;
        }

        public abstract T FindByUUID(string uuid);

    }
}
