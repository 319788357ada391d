// Stand-in for the ABP packages not served here (Volo.Abp.Ddd.Domain): only the members that the
// module, its example and its tests call. Entities are kept in memory for the application's life.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain
{
    public class AbpDddDomainModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // Maps every IRepository to one in-memory singleton store; ABP's own domain module
            // registers no repository, which comes instead from a data-access module such as its
            // Entity Framework Core one.
            context.Services.AddSingleton(typeof(IRepository<,>), typeof(MemoryRepository<,>));
        }
    }
}

namespace Volo.Abp.Domain.Entities
{
    public abstract class AggregateRoot<TKey> : IHasExtraProperties
    {
        private readonly List<object> _localEvents = new();

        public TKey Id { get; protected set; } = default!;

        public Dictionary<string, object?> ExtraProperties { get; } = new();

        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id)
        {
            Id = id;
        }

        protected void AddLocalEvent(object eventData) => _localEvents.Add(eventData);

        public IReadOnlyList<object> GetLocalEvents() => _localEvents;
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>
    {
        /// <summary>
        /// Set when the object is built; in ABP this is left unset and filled in by the auditing
        /// code when the entity is first saved.
        /// </summary>
        public DateTime CreationTime { get; protected set; } = DateTime.Now;

        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id) : base(id)
        {
        }
    }
}

namespace Volo.Abp.Domain.Values
{
    public abstract class ValueObject
    {
        protected abstract IEnumerable<object> GetAtomicValues();

        public bool ValueEquals(object? obj)
            => obj is ValueObject other && other.GetType() == GetType() &&
               GetAtomicValues().SequenceEqual(other.GetAtomicValues());
    }
}

namespace Volo.Abp.Domain.Services
{
    public abstract class DomainService : ITransientDependency
    {
        /// <summary>
        /// Always makes random Guids here; ABP resolves IGuidGenerator from the service provider,
        /// which by default gives sequential Guids.
        /// </summary>
        protected IGuidGenerator GuidGenerator { get; } = new SimpleGuidGenerator();
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entities.AggregateRoot<TKey>
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);
        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);
        Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate);
        Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate);
        Task<TEntity> FirstAsync(Expression<Func<TEntity, bool>> predicate);
        IDisposable DisableTracking();
    }

    /// <summary>
    /// One store per entity type (a singleton), holding the entities themselves, so a change made to
    /// a loaded entity is kept without a unit of work.
    /// </summary>
    public class MemoryRepository<TEntity, TKey> : IRepository<TEntity, TKey>
        where TEntity : Entities.AggregateRoot<TKey>
    {
        private readonly List<TEntity> _entities = new();

        public Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            lock (_entities) return Task.FromResult(_entities.ToList().AsQueryable());
        }

        public Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
        {
            lock (_entities) _entities.Add(entity);
            return Task.FromResult(entity);
        }

        public Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
        {
            lock (_entities) _entities[_entities.FindIndex(e => Equals(e.Id, entity.Id))] = entity;
            return Task.FromResult(entity);
        }

        public async Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate)
            => (await GetQueryableAsync()).Where(predicate).ToList();

        public async Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate)
            => (await GetQueryableAsync()).Any(predicate);

        public async Task<TEntity> FirstAsync(Expression<Func<TEntity, bool>> predicate)
            => (await GetQueryableAsync()).First(predicate);

        public IDisposable DisableTracking() => NullDisposable.Instance;
    }
}
