/*
 * Stores and looks up user records for main accounts and sub-accounts through the SQLite
 * repository base. Single-record lookups call FirstOrDefaultAsync with a predicate. The list
 * methods load the whole table and then filter it in memory. AddOrUpdateAsync treats the
 * combination of PlatformShopId, AccountType and Account as the key for a record and merges
 * incoming values into the stored row. UpdatePasswordHashSafelyAsync is the only method here that
 * writes PasswordHash, and only on a shop's main account.
 */
using Ixtavik.Client.Core.DbContextLocator;
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Enums;
using Ixtavik.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtavik.Client.Core.Repositorys
{
    /// <summary>
    /// 用户信息（含子账号）仓储基类
    /// </summary>
    public abstract class UserInfoRepository<TUserInfo, TClientDbContextLocator> : SQLiteRepository<TUserInfo>
        where TUserInfo : UserInfo<TClientDbContextLocator>, new()
        where TClientDbContextLocator : class, IClientDbContextLocator
    {
        public UserInfoRepository() : base(string.Empty)
        {
        }

        /// <summary>
        /// 通过平台机构号查询用户信息
        /// </summary>
        /// <param name="platformShopId"></param>
        /// <returns></returns>
        public async Task<TUserInfo> GetByPlatformIdAsync(string platformShopId)
        {
            // 只匹配该店铺的主账号
            return await base.FirstOrDefaultAsync(u =>
                u.PlatformShopId == platformShopId
                && u.AccountType == AccountType.Main);
        }
        /// <summary>
        /// 通过平台机构号和账号类型查询用户信息
        /// </summary>
        /// <param name="platformShopId"></param>
        /// <param name="accountType"></param>
        /// <returns></returns>
        public async Task<TUserInfo> GetByPlatformIdAndAccountTypeAsync(string platformShopId, AccountType accountType)
        {
            // Unlike GetByPlatformIdAsync, the account type is a parameter, so this can return a
            // shop's sub-account. If a shop has several sub-accounts, this returns only the first
            // match.
            return await base.FirstOrDefaultAsync(u =>
                u.PlatformShopId == platformShopId
                && u.AccountType == accountType);
        }
        /// <summary>
        /// 通过账号查询用户信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public async Task<TUserInfo> GetByAccountAsync(string account)
        {
            // The match is on Account alone, across all shops and account types, so only the first
            // of several matching rows is returned.
            return await base.FirstOrDefaultAsync(u => u.Account == account);
        }
        /// <summary>
        /// 添加或更新用户信息
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public async Task<TUserInfo> AddOrUpdateAsync(TUserInfo userInfo)
        {
            // A record counts as existing only when all three fields are equal. The same account
            // under a different type or shop is inserted as a new row.
            TUserInfo existing =
                await base.FirstOrDefaultAsync(u =>
                    u.PlatformShopId == userInfo.PlatformShopId
                    && u.AccountType == userInfo.AccountType
                    && u.Account == userInfo.Account);
            // On a match, a field that is null on the incoming object keeps its stored value. For
            // example, a null AvatarUrl with a new ShopName changes only ShopName. This means the
            // method cannot clear a field to null.
            if (existing != null)
            {
                existing.ShopName = userInfo.ShopName ?? existing.ShopName;
                existing.Account = userInfo.Account ?? existing.Account;
                existing.AvatarUrl = userInfo.AvatarUrl ?? existing.AvatarUrl;
                existing.SubAccountId = userInfo.SubAccountId ?? existing.SubAccountId;
                existing.SubAccountName = userInfo.SubAccountName ?? existing.SubAccountName;
                // This is a plain assignment with no null fallback; the value already equals the
                // stored type because the lookup required it.
                existing.AccountType = userInfo.AccountType;
                existing.SubAcprAccount = userInfo.SubAcprAccount ?? existing.SubAcprAccount;
                // PasswordHash is never copied here, so an incoming hash is dropped for an
                // existing record.
                existing.SubAcprPasswordHash = userInfo.SubAcprPasswordHash ?? existing.SubAcprPasswordHash;
                existing.ModifyTime = DateTime.Now;
                await base.UpdateAsync(existing);
                return existing;
            }
            // On insert, CreateTime is set and the caller's own object is returned. ModifyTime is
            // left as the caller supplied it.
            userInfo.CreateTime = DateTime.Now;
            await base.InsertAsync(userInfo);
            return userInfo;
        }

        /// <summary>  
        /// 获取账号和登录密文均不为空的有效UserInfo列表  
        /// </summary>  
        /// <returns>有效的UserInfo列表</returns>  
        public async Task<List<TUserInfo>> GetValidUserListAsync()
        {
            // Loads every row and filters in memory. Rows with a null or empty Account or
            // PasswordHash are left out.
            List<TUserInfo> userInfoList = await base.QueryAllAsync();
            // 筛选出账号和登录密文不为空的记录  
            return userInfoList.Where(u =>
                !string.IsNullOrEmpty(u.Account)
                && !string.IsNullOrEmpty(u.PasswordHash)).ToList();
        }

        /// <summary>  
        /// 更新登录密文（仅在密文不一致时更新）  
        /// </summary>  
        /// <param name="platformShopId">平台机构号</param>  
        /// <param name="newPasswordHash">新密码哈希</param>  
        /// <returns></returns>  
        public async Task UpdatePasswordHashSafelyAsync(string platformShopId, string newPasswordHash)
        {
            // Only the shop's main account is considered, so sub-account hashes are never changed
            // here.
            TUserInfo userInfo = await GetByPlatformIdAsync(platformShopId);
            // Nothing is written when no main account exists or the hash is unchanged. In that
            // case ModifyTime keeps its old value.
            if (userInfo != null && userInfo.PasswordHash != newPasswordHash)
            {
                userInfo.PasswordHash = newPasswordHash;
                userInfo.ModifyTime = DateTime.Now;
                await base.UpdateAsync(userInfo);
            }
        }

        /// <summary>  
        /// 获取主账号列表  
        /// </summary>  
        /// <returns>主账号列表</returns>  
        public async Task<List<TUserInfo>> GetMainAccountsAsync()
        {
            // Loads all rows, then keeps only those of type Main.
            List<TUserInfo> userInfoList = await base.QueryAllAsync();
            return userInfoList.Where(u =>
                u.AccountType == AccountType.Main).ToList();
        }

        /// <summary>  
        /// 获取子账号列表  
        /// </summary>  
        /// <returns>子账号列表</returns>  
        public async Task<List<TUserInfo>> GetSubAccountsAsync()
        {
            // The same in-memory filter, keeping only rows of type Sub.
            List<TUserInfo> userInfoList = await base.QueryAllAsync();
            return userInfoList.Where(u =>
                u.AccountType == AccountType.Sub).ToList();
        }

        /// <summary>
        /// 通过子账号Id查询信息
        /// </summary>
        /// <param name="subAccountId"></param>
        /// <returns></returns>
        public async Task<TUserInfo> GetBySubAccountIdAsync(string subAccountId)
        {
            // Any account type matches; if several rows share the id, only the first is returned.
            return await base.FirstOrDefaultAsync(u => u.SubAccountId == subAccountId);
        }

    }
}
