// Stand-in for nopCommerce (stubs/, README): the Nop.Core types that the plugin uses, written from its calls.
using LinqToDB.Async;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core
{
    /// <summary>Base class for entities</summary>
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> page, int pageIndex, int pageSize, int totalCount)
        {
            AddRange(page);
            PageIndex = pageIndex;
            PageSize = Math.Max(pageSize, 1);
            TotalCount = totalCount;
            TotalPages = (int)Math.Ceiling(TotalCount / (double)PageSize);
        }

        public PagedList(IList<T> source, int pageIndex, int pageSize)
            : this(source.Skip(pageIndex * Math.Max(pageSize, 1)).Take(Math.Max(pageSize, 1)), pageIndex, pageSize, source.Count)
        {
        }

        public int PageIndex { get; }
        public int PageSize { get; }
        public int TotalCount { get; }
        public int TotalPages { get; }
    }

    public interface IWebHelper
    {
        string GetStoreLocation(bool? useSsl = null);
        string GetStoreHost(bool useSsl);
        string GetThisPageUrl(bool includeQueryString, bool? useSsl = null, bool lowercaseUrl = false);
        T QueryString<T>(string name);
    }

    public interface IStoreContext
    {
        Task<Domain.Stores.Store> GetCurrentStoreAsync();
    }

    public interface IWorkContext
    {
        Task<Domain.Localization.Language> GetWorkingLanguageAsync();
        Task<Domain.Customers.Customer> GetCurrentCustomerAsync();
    }

    public static class CommonHelper
    {
        /// <summary>Splits a camel-cased enum name into words ("LessThan" becomes "Less Than")</summary>
        public static string ConvertEnum(string str)
        {
            if (string.IsNullOrEmpty(str))
                return string.Empty;
            var result = new System.Text.StringBuilder();
            foreach (var c in str)
            {
                if (char.IsUpper(c) && result.Length > 0)
                    result.Append(' ');
                result.Append(c);
            }
            return result.ToString();
        }
    }

    public static class AsyncIEnumerableExtensions
    {
        public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
        {
            foreach (var item in source)
                yield return await selector(item);
        }
    }

    public static class AsyncIQueryableExtensions
    {
        public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) => AsyncExtensions.ToListAsync(source);

        public static async Task<IPagedList<T>> ToPagedListAsync<T>(this IQueryable<T> source, int pageIndex, int pageSize)
        {
            pageSize = Math.Max(pageSize, 1);
            var count = await AsyncExtensions.CountAsync(source);
            var page = await AsyncExtensions.ToListAsync(source.Skip(pageIndex * pageSize).Take(pageSize));
            return new PagedList<T>(page, pageIndex, pageSize, count);
        }
    }
}

namespace Nop.Core.Caching
{
    /// <summary>A cache key with the prefixes by which it can be removed</summary>
    public class CacheKey
    {
        public CacheKey(string key, params string[] prefixes)
        {
            Key = key;
            Prefixes = prefixes.Where(p => !string.IsNullOrEmpty(p)).ToList();
        }

        public string Key { get; protected set; }
        public List<string> Prefixes { get; protected set; }
        public int CacheTime { get; set; } = 60;

        public CacheKey Create(Func<object, object> createCacheKeyParameters, params object[] keyObjects)
        {
            var parameters = keyObjects.Select(createCacheKeyParameters).ToArray();
            return new CacheKey(string.Format(Key, parameters), Prefixes.Select(p => string.Format(p, parameters)).ToArray()) { CacheTime = CacheTime };
        }
    }

    public interface IStaticCacheManager
    {
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);
        Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);
    }
}

namespace Nop.Core.Configuration
{
    /// <summary>Marks a settings class stored as keys "ClassName.Property"</summary>
    public interface ISettings
    {
    }

    /// <summary>The host's application settings</summary>
    public class AppSettings
    {
    }
}

namespace Nop.Core.Events
{
    public class EntityInsertedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }

    public class EntityUpdatedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }

    public class EntityDeletedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }
}

namespace Nop.Core.Infrastructure
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.Configuration;

    /// <summary>Resolves services from the current request, else from a scope of its own</summary>
    public class NopEngine
    {
        public IServiceProvider ServiceProvider { get; set; }

        public T Resolve<T>() where T : class
        {
            var requestServices = ServiceProvider?.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices;
            // Outside a request this creates a new scope on every call, whereas nopCommerce
            // resolves from the root provider itself.
            return (requestServices ?? ServiceProvider?.CreateScope().ServiceProvider)?.GetService<T>();
        }
    }

    public static class EngineContext
    {
        public static NopEngine Current { get; } = new();
    }

    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
        void Configure(IApplicationBuilder application);
        int Order { get; }
    }

    public interface INopFileProvider
    {
        string MapPath(string path);
        bool FileExists(string filePath);
        long FileLength(string path);
        void DeleteFile(string filePath);
        string GetFileName(string path);
        Task<byte[]> ReadAllBytesAsync(string filePath);
    }
}

namespace Nop.Core.Infrastructure.Mapper
{
    public interface IOrderedMapperProfile
    {
        int Order { get; }
    }

    /// <summary>The mapper built from the IOrderedMapperProfile classes found</summary>
    public static class AutoMapperConfiguration
    {
        public static AutoMapper.IMapper Mapper { get; set; }
    }
}
