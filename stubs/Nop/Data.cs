// Stand-in for nopCommerce (stubs/, README): the data access and schema types that the plugin uses.
using System.Data;
using System.Globalization;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using Nop.Core;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;

namespace Nop.Data
{
    /// <summary>Entity repository</summary>
    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id);
        Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue);
        Task InsertAsync(TEntity entity);
        Task UpdateAsync(TEntity entity);
        Task DeleteAsync(TEntity entity);
    }
}

namespace Nop.Data.Mapping
{
    /// <summary>Table and column names that differ from the entity's</summary>
    public interface INameCompatibility
    {
        Dictionary<Type, string> TableNames { get; }
        Dictionary<(Type, string), string> ColumnName { get; }
    }

    /// <summary>Names and columns of entities, one rule for the migrations and the mapping</summary>
    public static class NameCompatibilityManager
    {
        private static readonly Type[] _plainTypes =
        [
            typeof(int), typeof(long), typeof(short), typeof(byte), typeof(bool), typeof(decimal), typeof(double),
            typeof(float), typeof(string), typeof(DateTime), typeof(Guid)
        ];

        /// <summary>The classes of the loaded assemblies that can be made</summary>
        internal static IEnumerable<Type> LoadedClasses() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic)
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => t.IsClass && !t.IsAbstract);

        /// <summary>
        /// Every read of this property scans the loaded assemblies and creates each
        /// INameCompatibility class anew, so every GetTableName or GetColumnName call repeats that
        /// work; nopCommerce gathers the compatibilities once and keeps their names.
        /// </summary>
        private static List<INameCompatibility> Compatibilities => LoadedClasses()
            .Where(t => typeof(INameCompatibility).IsAssignableFrom(t))
            .Select(t => (INameCompatibility)Activator.CreateInstance(t))
            .ToList();

        public static string GetTableName(Type type) =>
            Compatibilities.Select(c => c.TableNames.GetValueOrDefault(type)).FirstOrDefault(n => n != null) ?? type.Name;

        public static string GetColumnName(Type type, string propertyName) =>
            Compatibilities.Select(c => c.ColumnName.GetValueOrDefault((type, propertyName))).FirstOrDefault(n => n != null) ?? propertyName;

        /// <summary>The properties that are columns: writable, of a plain type (enums are not)</summary>
        public static IEnumerable<PropertyInfo> GetColumnProperties(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.CanRead && _plainTypes.Contains(Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
    }
}

namespace Nop.Data.Mapping.Builders
{
    public interface IEntityBuilder
    {
        void MapEntity(CreateTableExpressionBuilder table);
    }

    /// <summary>Defines the columns of an entity's table that need more than the defaults</summary>
    public abstract class NopEntityBuilder<TEntity> : IEntityBuilder where TEntity : BaseEntity
    {
        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}

namespace Nop.Data.Extensions
{
    public static class FluentMigratorExtensions
    {
        /// <summary>Creates the entity's table: Id, the builder's columns, then every other column by its type</summary>
        public static void TableFor<TEntity>(this ICreateExpressionRoot expressionRoot) where TEntity : BaseEntity
        {
            var type = typeof(TEntity);
            var table = (CreateTableExpressionBuilder)expressionRoot.Table(NameCompatibilityManager.GetTableName(type));
            table.WithColumn(NameCompatibilityManager.GetColumnName(type, nameof(BaseEntity.Id))).AsInt32().PrimaryKey().Identity();

            var builderType = NameCompatibilityManager.LoadedClasses().FirstOrDefault(t => typeof(NopEntityBuilder<TEntity>).IsAssignableFrom(t));
            if (builderType != null)
                ((IEntityBuilder)Activator.CreateInstance(builderType)).MapEntity(table);

            foreach (var property in NameCompatibilityManager.GetColumnProperties(type))
            {
                var name = NameCompatibilityManager.GetColumnName(type, property.Name);
                if (table.Expression.Columns.Any(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    continue;

                var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var column = table.WithColumn(name);
                var typed = propertyType == typeof(string) ? column.AsString(int.MaxValue)
                    : propertyType == typeof(bool) ? column.AsBoolean()
                    : propertyType == typeof(decimal) ? column.AsDecimal(18, 4)
                    : propertyType == typeof(double) || propertyType == typeof(float) ? column.AsDouble()
                    : propertyType == typeof(long) ? column.AsInt64()
                    : propertyType == typeof(DateTime) ? column.AsDateTime2()
                    : propertyType == typeof(Guid) ? column.AsGuid()
                    : column.AsInt32();
                if (propertyType == typeof(string) || Nullable.GetUnderlyingType(property.PropertyType) != null)
                    typed.Nullable();
                else
                    typed.NotNullable();
            }
        }

        /// <summary>Makes the column an indexed foreign key to the entity's table</summary>
        public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(this ICreateTableColumnOptionOrWithColumnSyntax column,
            string primaryTableName = null, string primaryColumnName = null, Rule onDelete = Rule.Cascade) where TPrimary : BaseEntity
        {
            primaryTableName ??= NameCompatibilityManager.GetTableName(typeof(TPrimary));
            primaryColumnName ??= NameCompatibilityManager.GetColumnName(typeof(TPrimary), nameof(BaseEntity.Id));
            return column.Indexed().ForeignKey(primaryTableName, primaryColumnName).OnDelete(onDelete);
        }
    }
}

namespace Nop.Data.Migrations
{
    public enum MigrationProcessType
    {
        NoMatter,
        Installation,
        Update
    }

    /// <summary>A migration whose version is its date "yyyy/MM/dd HH:mm:ss:fffffff"</summary>
    public class NopMigrationAttribute : MigrationAttribute
    {
        public NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess = MigrationProcessType.NoMatter)
            : base(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks, description)
        {
            TargetMigrationProcess = targetMigrationProcess;
        }

        public MigrationProcessType TargetMigrationProcess { get; }
    }
}
