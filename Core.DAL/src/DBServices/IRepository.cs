using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Core.DAL.DBModel;
using Realms;

namespace Core.DAL.DBServices
{
    /// <summary>
    /// Data access for one entity type, implemented over Realm (ImpRepositoryBase) and over the
    /// in-memory lists of the mock mode (ImpMockBaseRepository).
    /// </summary>
    public interface IRepository<T> where T : IEntity
    {
        IEnumerable<T> All { get; }

        IEnumerable<T> Get(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null);

        IQueryable<T> GetQueryResult(Expression<Func<T, bool>> filter = null, Func<IQueryable<T>, IOrderedQueryable<T>> orderBy = null);

        bool Add(T entity, bool commit = true);

        bool Update(T entity, bool commit = true);

        bool MarkDeleted(T entity, bool commit = true);

        bool Delete(T entity, bool commit = true);

        bool Delete(Expression<Func<T, bool>> filter = null, bool commit = true);

        bool StartTransaction(ref Transaction currentTransaction);

        T FindByUUID(string uuid);
    }
}
