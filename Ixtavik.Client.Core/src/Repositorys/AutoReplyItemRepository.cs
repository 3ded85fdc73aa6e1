/*
 * Abstract SQLite repository for auto-reply items, opened on the path its path provider returns.
 * Its paging query starts from all entities, applies whichever optional filters the query sets,
 * sorts newest first and returns one page.
 */
using Ixtavik.SQLite;
using Ixtavik.SQLite.Extensions;
using Ixtavik.SQLite.Internal;
using Ixtavik.Client.Core.Contracts.Dto.Inputs;
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;

namespace Ixtavik.Client.Core.Repositorys;

/// <summary>  
/// 自动回复仓储。  
/// </summary>  
/// <typeparam name="TShopDbContextLocator">数据库定位器</typeparam>  
public abstract class AutoReplyItemRepository<TAutoReplyItem, TShopDbContextLocator> : SQLiteRepository<TAutoReplyItem>
    where TAutoReplyItem : AutoReplyItem<TShopDbContextLocator>, new()
    where TShopDbContextLocator : class, IShopDbContextLocator
{
    /// <summary>  
    /// 构造。  
    /// </summary>  
    /// <param name="pathProvider">存储库路径提供器</param>  
    public AutoReplyItemRepository(IRepositoryPathProvider pathProvider) :
        base(pathProvider.GetRepositoryPath())
    {
    }

    /// <summary>  
    /// 根据查询条件获取自动回复分页列表。  
    /// </summary>  
    /// <param name="query">查询</param>  
    /// <returns>分页结果</returns>  
    public async Task<PagedList<TAutoReplyItem>> GetPagedListAsync(AutoReplyItemQuery query)
    {
        // Each filter below narrows this sequence further, so all set filters must match together.
        var entities = Entities;

        // A null ArType skips the type filter.
        if (query.ArType.HasValue)
            entities = entities.Where(x => x.ArType == query.ArType.Value);

        if (!string.IsNullOrWhiteSpace(query.Keyword))
        {
            // A keyword matches when it appears in either the item's keyword or its reply content;
            // blank or whitespace-only keywords skip this filter.
            entities = entities.Where(x => 
                x.Keyword.Contains(query.Keyword)
                || x.ReplyContent.Contains(query.Keyword)
            );
        }

        if (query.Enable.HasValue)
        {
            // Enable is compared as an integer, so true maps to 1 and false to 0; for example,
            // Enable=false keeps only rows whose Enable is 0.
            var enableValue = query.Enable.Value ? 1 : 0;
            entities = entities.Where(x => x.Enable == enableValue);
        }

        // Sorting before paging gives a fixed order across pages, newest CreateTime first.
        return await entities
            .OrderByDescending(x => x.CreateTime)
            .ToPagedListAsync(query.Page, query.PageSize);
    }
}
