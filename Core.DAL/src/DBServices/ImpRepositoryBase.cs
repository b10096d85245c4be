/*
 * Generic Realm repository that the concrete entity repositories extend, providing queries,
 * inserts, upserts, soft and hard deletes. Each mutating method first calls StartTransaction,
 * which opens a write or joins the one this instance already holds. It then either commits at once
 * or, when commit is false, leaves the write open so several calls are batched and saved by a
 * later CommitTransaction. Subclasses supply only FindByUUID, and timestamps are UTC seconds from
 * DateTimeTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.Utility;
using Realms;

namespace Core.DAL.DBServices
{

    public abstract class ImpRepositoryBase<T>:IRepository<T> where T:RealmObject, IEntity
    {
        protected Realm _realm;
        /// <summary>
        /// The write this instance currently holds. It is kept across calls so uncommitted
        /// operations pile up in one transaction until it is committed or cancelled.
        /// </summary>
        protected Transaction _transaction;

    
		public ImpRepositoryBase(Realm realm)
		{
            _realm = realm;
		}

        public IEnumerable<T> All => _realm.All<T>();


        /// <summary>
        /// Materialises the filtered, optionally ordered results into a list. It returns null, not
        /// an empty sequence, when there is no realm or nothing matches, which is why every
        /// FindByUUID checks for null.
        /// </summary>
        public IEnumerable<T> Get(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null)
        {
            
            if(_realm == null) { return null; }

            var _entities = _realm.All<T>();
            IEnumerable<T> elements = null;
            if (filter != null)
            {
               _entities = _entities.Where(filter);
            }
            if (orderBy != null)
            {
                elements = orderBy(_entities).ToList();
            }
            else
            {
                elements = _entities.ToList();
            }
            if (elements.Count() == 0)
            {
                return null;
            }

            return elements;
        }

        /// <summary>
        /// Unlike Get, this returns the lazy query itself. Results are evaluated on enumeration,
        /// and an empty match yields an empty query rather than null.
        /// </summary>
        public IQueryable<T> GetQueryResult(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null)
        {
            if (_realm == null) { return null; }

            var _entities = _realm.All<T>();
            
            if (filter != null)
            {
                _entities = _entities.Where(filter);
            }
            if (orderBy != null)
            {
                return orderBy(_entities);
            }

            return _entities;
        }

        /// <summary>
        /// Inserts a new object. CreatedAt and EditedAt are stamped only on the commit path, after
        /// the object is managed, so an insert made with commit false is left without them.
        /// </summary>
        public bool Add(T entity, bool commit = true)
        {
            if(!StartTransaction(ref _transaction))
            {
                return false;
            }

            try
            {

                // Update flag false: adding an object whose primary key already exists throws,
                // which lands in the catch, cancels a transaction this call would have committed,
                // and returns false.
                _realm.Add(entity, false);

                if(commit)
                {
                    var timeNowStamp = DateTimeTool.GetUTCDateTimeStampInSecond();
                    entity.EditedAt = timeNowStamp;
                    entity.CreatedAt = timeNowStamp;
                    return CommitTransaction();
                }

                return true;
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                if (commit) { CancelTransaction(); }
            }

            return false;
        }

        /// <summary>
        /// Upserts the entity. With commit true it stamps EditedAt and commits; otherwise the
        /// change stays in the open write until CommitTransaction.
        /// </summary>
        public bool Update(T entity, bool commit = true)
        {
            if(!StartTransaction(ref _transaction))
            {
                return false;
            }

            try
            {
                _realm.Add(entity, true);
               
                if (commit)
                {
                    entity.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                    return CommitTransaction();
                }

                return true;
            }
            catch
            {

            }
            return false;
            
        }

        /// <summary>
        /// Soft delete: the entity is upserted with IsDeleted set, so the record stays stored.
        /// EditedAt and DeletedAt are stamped only on commit, and only when the current account is
        /// not anonymous.
        /// </summary>
        public bool MarkDeleted(T entity, bool commit=true)
        {
            if (!StartTransaction(ref _transaction))
            {
                return false;
            }

            try
            {
                _realm.Add(entity, true);
                entity.IsDeleted = true;

                if (commit)
                {
                    if (!Account.Current.IsAnonymous)
                    {
                        var timeNowStamp = DateTimeTool.GetUTCDateTimeStampInSecond();
                        entity.EditedAt = timeNowStamp;
                        entity.DeletedAt = timeNowStamp;
                    }
                    return CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            return false;
        }

        public bool Delete(T entity, bool commit = true)
        {
            if (!StartTransaction(ref _transaction))
            {
                return false;
            }

            try
            {

                _realm.Remove(entity);

                if (commit)
                {
                    return CommitTransaction();
                }

                return true;
            }
            catch(Exception e)
            {
                Logger.Debug(e);

            }
            return false;
        }

        /// <summary>
        /// Removes every match, or every object of T when filter is null. With no realm or no match
        /// it returns true without opening a transaction.
        /// </summary>
        public bool Delete(Expression<Func<T, bool>> filter = null, bool commit = true)
        {
            if(_realm == null) { return true; }

            IQueryable<T> dbQuery = _realm.All<T>();
            if (filter != null)
            {
                dbQuery = dbQuery.Where(filter);
            }
            if (dbQuery.Count() == 0)
            {
                return true;
            }
            if (!StartTransaction(ref _transaction))
            {
                return false;
            }
            try
            {

                // Removing while enumerating the live query; a failure aborts the loop, cancels the
                // transaction and returns false.
                foreach (var query in dbQuery)
                {
                    _realm.Remove(query);
                }

                if (commit)
                {
                    return CommitTransaction();
                }

                return true;
            }
            catch(Exception e)
            {
                Logger.Debug(e);
                CancelTransaction();
            }
            return false;
        }

        /// <summary>
        /// Callers pass ref _transaction, so the parameter and the field are one variable. With no
        /// write open a new one begins; with one open, the held transaction is reused; it returns
        /// false if a write is open but nothing here holds it. Example: Add(a, false) opens the
        /// write, then Add(b, true) reuses it, and its commit saves both a and b.
        /// </summary>
        public bool StartTransaction(ref Transaction currentTransaction)
        {
            if(_realm == null) { return false; }

            if(!_realm.IsInTransaction)
            {
                currentTransaction = _realm.BeginWrite();
                _transaction = currentTransaction;
            }

            else if(currentTransaction != null)
            {
                _transaction = currentTransaction;
            }
            else if(_transaction != null)
            {
                currentTransaction = _transaction;
            }

            return currentTransaction != null;
        }

        /// <summary>
        /// Commits only while the realm is open and in a write, but clears the field and returns
        /// true either way. It returns false only when no transaction was started.
        /// </summary>
        public bool CommitTransaction()
        {
            if(_transaction == null) { return false; }

            if(_realm.IsInTransaction && !_realm.IsClosed)
            {
                _transaction.Commit();
            }

            _transaction = null;
            return true;
        }

        /// <summary>
        /// Disposing an uncommitted Realm transaction rolls its changes back. With nothing held
        /// there is nothing to undo, so it still returns true.
        /// </summary>
        public bool CancelTransaction()
        {
            if(_transaction == null) { return true; }

            if(_realm.IsInTransaction)
            {
                _transaction.Dispose();
            }

            _transaction = null;

            return true;
        }

        public abstract T FindByUUID(string uuid);

       
    }
}
