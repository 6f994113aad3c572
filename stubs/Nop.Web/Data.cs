// Stand-in for nopCommerce (stubs/, README): the data layer, SQLite through linq2db, with entity events.
using System.Reflection;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;
using LinqToDB.Mapping;
using LinqToDB.Metadata;
using Nop.Core;
using Nop.Core.Events;
using Nop.Data.Mapping;
using Nop.Services.Events;

namespace Nop.Data
{
    /// <summary>Maps every entity by the one rule of NameCompatibilityManager: its table name, its plain writable properties as columns</summary>
    public class NopMetadataReader : IMetadataReader
    {
        public MappingAttribute[] GetAttributes(Type type) => typeof(BaseEntity).IsAssignableFrom(type)
            ? [new TableAttribute(NameCompatibilityManager.GetTableName(type))]
            : [];

        public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
        {
            if (!typeof(BaseEntity).IsAssignableFrom(type) || memberInfo is not PropertyInfo property)
                return [];
            if (!NameCompatibilityManager.GetColumnProperties(type).Any(p => p.Name == property.Name))
                return [new NotColumnAttribute()];
            var isId = property.Name == nameof(BaseEntity.Id);
            return [new ColumnAttribute(NameCompatibilityManager.GetColumnName(type, property.Name)) { IsPrimaryKey = isId, IsIdentity = isId }];
        }

        public MemberInfo[] GetDynamicColumns(Type type) => [];

        public string GetObjectID() => nameof(NopMetadataReader);
    }

    /// <summary>The shop's SQLite database</summary>
    public class NopDataConnection : DataConnection
    {
        public static readonly MappingSchema Mapping = CreateMapping();

        private static MappingSchema CreateMapping()
        {
            var mapping = new MappingSchema();
            mapping.AddMetadataReader(new NopMetadataReader());
            return mapping;
        }

        public NopDataConnection(string connectionString)
            : base(new DataOptions().UseSQLite(connectionString).UseMappingSchema(Mapping))
        {
        }
    }

    /// <summary>Entity repository over linq2db; insert, update and delete publish the entity events</summary>
    public class EntityRepository<TEntity>(NopDataConnection dataConnection, IEventPublisher eventPublisher) : IRepository<TEntity>
        where TEntity : BaseEntity
    {
        public IQueryable<TEntity> Table => dataConnection.GetTable<TEntity>();

        public async Task<TEntity> GetByIdAsync(int? id) =>
            id is null or 0 ? null : await Table.FirstOrDefaultAsync(entity => entity.Id == id.Value);

        public async Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue) =>
            await (func?.Invoke(Table) ?? Table).ToPagedListAsync(pageIndex, pageSize);

        public async Task InsertAsync(TEntity entity)
        {
            // No null check here, whereas nopCommerce's InsertAsync throws ArgumentNullException
            // for a null entity.
            entity.Id = await dataConnection.InsertWithInt32IdentityAsync(entity);
            await eventPublisher.PublishAsync(new EntityInsertedEvent<TEntity>(entity));
        }

        public async Task UpdateAsync(TEntity entity)
        {
            await dataConnection.UpdateAsync(entity);
            await eventPublisher.PublishAsync(new EntityUpdatedEvent<TEntity>(entity));
        }

        public async Task DeleteAsync(TEntity entity)
        {
            // Always removes the row, whereas nopCommerce's repository marks ISoftDeletedEntity
            // entities as deleted and updates them instead.
            await dataConnection.DeleteAsync(entity);
            await eventPublisher.PublishAsync(new EntityDeletedEvent<TEntity>(entity));
        }
    }
}

namespace Nop.Services.Events
{
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>Hands an event to every consumer of it</summary>
    public class EventPublisher(IServiceProvider serviceProvider) : IEventPublisher
    {
        public async Task PublishAsync<TEvent>(TEvent @event)
        {
            // A consumer that throws stops the remaining consumers, and its exception reaches the
            // caller. nopCommerce's publisher logs each consumer's error and goes on to the next
            // consumer.
            foreach (var consumer in serviceProvider.GetServices<IConsumer<TEvent>>())
                await consumer.HandleEventAsync(@event);
        }
    }
}
