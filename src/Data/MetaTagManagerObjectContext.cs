using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Logger;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Extensions;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents the Meta Tag Manager object context
    /// </summary>
    public class MetaTagManagerObjectContext :  DbContext, IDbContext
    {
        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="options">Options</param>
        public MetaTagManagerObjectContext(DbContextOptions<MetaTagManagerObjectContext> options) : base(options)
        {
        }
        #endregion

        /// <summary>
        /// Further configuration the model
        /// </summary>
        /// <param name="modelBuilder">Builder for a model of entities that is exposed by a Microsoft.EntityFrameworkCore.DbContext instance using conventions to infer the entity model</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new MetaTagMap());
            modelBuilder.ApplyConfiguration(new MetaTagProductMap());
            modelBuilder.ApplyConfiguration(new MetaTagCategoryMap());
            modelBuilder.ApplyConfiguration(new MetaTagManufacturerMap());
            modelBuilder.ApplyConfiguration(new MetaTagConditionMap());


            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Create SQL command with parameters
        /// </summary>
        /// <param name="sql">SQL command</param>
        /// <param name="parameters">Parameters</param>
        /// <returns>SQL command</returns>
        protected virtual string CreateSqlWithParameters(string sql, params object[] parameters)
        {
            //add parameters to sql
            for (var i = 0; i <= (parameters?.Length ?? 0) - 1; i++)
            {
                if (!(parameters[i] is DbParameter parameter))
                    continue;

                sql = $"{sql}{(i > 0 ? "," : string.Empty)} @{parameter.ParameterName}";

                if (parameter.Direction != ParameterDirection.InputOutput && parameter.Direction != ParameterDirection.Output)
                    continue;

                //output parameter
                sql = $"{sql} output";
            }

            return sql;
        }

        /// <summary>
        /// Creates a DbSet that can be used to query and save instances of entity
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <returns>A set for the given entity type</returns>
        public new virtual DbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
        {
            return base.Set<TEntity>();
        }

        /// <summary>
        /// Generate a script to create all tables for the current model
        /// </summary>
        /// <returns>A SQL script</returns>
        public virtual string GenerateCreateScript()
        {
            return Database.GenerateCreateScript();
        }

        /// <summary>
        /// Creates a LINQ query for the query type based on a raw SQL query
        /// </summary>
        /// <typeparam name="TQuery">Query type</typeparam>
        /// <param name="sql">SQL query string</param>
        /// <returns>An IQueryable representing the raw SQL query</returns>
        public virtual IQueryable<TQuery> QueryFromSql<TQuery>(string sql) where TQuery : class
        {
            return this.Query<TQuery>().FromSql(sql);
        }

        /// <summary>
        /// Creates a LINQ query for the entity based on a raw SQL query
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <param name="sql">SQL query string</param>
        /// <param name="parameters">The values to be assigned to parameters</param>
        /// <returns>An IQueryable representing the raw SQL query</returns>
        public virtual IQueryable<TEntity> EntityFromSql<TEntity>(string sql, params object[] parameters) where TEntity : BaseEntity
        {
            return this.Set<TEntity>().FromSql(CreateSqlWithParameters(sql, parameters), parameters);
        }

        /// <summary>
        /// Executes the given SQL against the database and return the number of rows affected
        /// </summary>
        /// <param name="sql">The SQL to execute</param>
        /// <param name="doNotEnsureTransaction">true - the transaction creation is not ensured; false - the transaction creation is ensured.</param>
        /// <param name="timeout">The timeout to use for command. Note that the command timeout is distinct from the connection timeout, which is commonly set on the database connection string</param>
        /// <param name="parameters">Parameters to use with the SQL</param>
        /// <returns>The number of rows affected</returns>
        public virtual int ExecuteSqlCommand(RawSqlString sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            using (var transaction = Database.BeginTransaction())
            {
                var result = Database.ExecuteSqlCommand(sql, parameters);

                transaction.Commit();

                return result;
            }
        }

        /// <summary>
        /// Detach an entity from the context
        /// </summary>
        /// <typeparam name="TEntity">Entity type</typeparam>
        /// <param name="entity">Entity</param>
        public virtual void Detach<TEntity>(TEntity entity) where TEntity : BaseEntity
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            Entry(entity).State = EntityState.Detached;
        }

        #region Install/Uninstall

        /// <summary>
        /// Install plugin on database
        /// </summary>
        public void Install()
        {
            Uninstall();

            //create the table
            this.ExecuteSqlScript(GenerateCreateScript());

            FillTable();
        }

        /// <summary>
        /// Uninstall plugin on database
        /// </summary>
        public void Uninstall()
        {
            DropTable();
        }

        /// <summary>
        /// Fill tables included in the plugin with the required data
        /// </summary>
        private void FillTable()
        {
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            //filling table by data
            this.ExecuteSqlScriptFromFile(fileProvider.MapPath(MelveVo.Plugin.Misc.MetaTagManager.Defaults.DbScript));
        }

        /// <summary>
        /// Delete the tables
        /// </summary>
        private void DropTable()
        {
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            //drop the table
            this.ExecuteSqlScriptFromFile(fileProvider.MapPath(MelveVo.Plugin.Misc.MetaTagManager.Defaults.UnistallDbScript));
        }


        /// <summary>
        /// Update sql script
        /// </summary>
        /// <param name="version">Version</param>
        public void UpdateInstallationScript(int version)
        {
            //locales
            var installResources = new InstallLocaleResources(MelveVo.Plugin.Misc.MetaTagManager.Defaults.Name, false);
            installResources.Update();

            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            //update scripts
            if (version == 112)
            {
                this.ExecuteSqlScriptFromFile(fileProvider.MapPath(MelveVo.Plugin.Misc.MetaTagManager.Defaults.Version112DbScript));
                FillTable();
            }

        }

        #endregion
    }
}
