/*
 * Checks repository queries against SQLite: the merge and lookups for user info, first replies
 * keyed by session, and the status, retry and expiry handling of auto-reply logs. The shop-scoped
 * repositories each get a fresh TestShop path. XhsUserInfoRepository is built without one, so that
 * test keys all its rows by a new GUID to keep clear of rows from other runs.
 */
using Ixtavik.Client.Core.Entitys;
using Ixtavik.Client.Core.Enums;
using Ixtavik.Client.Example;

namespace Ixtavik.Client.Core.Tests;

public class RepositoryTests
{
    [Fact]
    public async Task UserInfo_AddOrUpdateListsAndLookups()
    {
        var repository = new XhsUserInfoRepository();
        string shop = Guid.NewGuid().ToString("N");
        // Main and sub rows share shop and account yet get separate ids, so the account type is
        // part of the match.
        var main = await repository.AddOrUpdateAsync(new XhsUserInfo
        {
            PlatformShopId = shop, ShopName = "店铺", Account = "acc" + shop, PasswordHash = "p1", AccountType = AccountType.Main, Partition = "p"
        });
        var sub = await repository.AddOrUpdateAsync(new XhsUserInfo
        {
            PlatformShopId = shop, ShopName = "店铺", Account = "acc" + shop, PasswordHash = "", AccountType = AccountType.Sub,
            SubAccountId = "sub" + shop, Partition = "p"
        });
        Assert.NotEqual(main.IdNo, sub.IdNo);

        // Same shop, account and Main type merges into the main row: the null ShopName keeps the
        // stored one, the new AvatarUrl is taken, and the passed PasswordHash does not replace p1.
        var merged = await repository.AddOrUpdateAsync(new XhsUserInfo
        {
            PlatformShopId = shop, ShopName = null!, Account = "acc" + shop, AvatarUrl = "a.png", PasswordHash = "ignored", AccountType = AccountType.Main, Partition = "p"
        });
        Assert.Equal(main.IdNo, merged.IdNo);
        // GetByPlatformIdAsync returns the main row, as its p1 hash shows, since the sub row's
        // hash is empty.
        var stored = await repository.GetByPlatformIdAsync(shop);
        Assert.Equal(("店铺", "a.png", "p1"), (stored.ShopName, stored.AvatarUrl, stored.PasswordHash));

        Assert.Equal(sub.IdNo, (await repository.GetByPlatformIdAndAccountTypeAsync(shop, AccountType.Sub)).IdNo);
        Assert.Equal(sub.IdNo, (await repository.GetBySubAccountIdAsync("sub" + shop)).IdNo);
        Assert.Contains(await repository.GetMainAccountsAsync(), u => u.IdNo == main.IdNo);
        Assert.DoesNotContain(await repository.GetMainAccountsAsync(), u => u.IdNo == sub.IdNo);
        Assert.Contains(await repository.GetSubAccountsAsync(), u => u.IdNo == sub.IdNo);
        // The valid list holds the main account and not the sub account.
        var valid = await repository.GetValidUserListAsync();
        Assert.Contains(valid, u => u.IdNo == main.IdNo);
        Assert.DoesNotContain(valid, u => u.IdNo == sub.IdNo);

        // Setting the hash it already has leaves ModifyTime untouched, while a different hash is
        // written.
        await repository.UpdatePasswordHashSafelyAsync(shop, "p1");
        Assert.Equal(stored.ModifyTime, (await repository.GetByPlatformIdAsync(shop)).ModifyTime);
        await repository.UpdatePasswordHashSafelyAsync(shop, "p2");
        Assert.Equal("p2", (await repository.GetByPlatformIdAsync(shop)).PasswordHash);
    }

    [Fact]
    public async Task FirstReply_BySessionAddOrUpdateDeleteExpired()
    {
        var (_, pathProvider) = await TestShop.NewAsync();
        var repository = new XhsFirstReplyRepository(pathProvider);
        // One session is 31 days old; s2 is added twice, and the second call updates it, so
        // GetBySessionAsync sees the later buyer.
        await repository.AddOrUpdateAsync(new FirstReply { SessionId = "old", BuyerId = "b1", CreateTime = DateTime.Now.AddDays(-31) });
        await repository.AddOrUpdateAsync(new FirstReply { SessionId = "s2", BuyerId = "b2" });
        await repository.AddOrUpdateAsync(new FirstReply { SessionId = "s2", BuyerId = "b3" });

        Assert.Equal("b3", (await repository.GetBySessionAsync("s2")).BuyerId);
        Assert.Null(await repository.GetBySessionAsync("missing"));
        // DeleteExpiredAsync, called without arguments, removes only the 31-day-old row and
        // returns a count of 1.
        Assert.Equal(1, await repository.DeleteExpiredAsync());
        Assert.Null(await repository.GetBySessionAsync("old"));
        Assert.NotNull(await repository.GetBySessionAsync("s2"));
    }

    [Fact]
    public async Task AutoReplyLog_InsertStatusRetryAndClear()
    {
        var (_, pathProvider) = await TestShop.NewAsync();
        var repository = new XhsAutoReplyLogRepository(pathProvider);
        var log = new XhsAutoReplyLog { SessionId = "s", MsgContent = "m", CreateTime = DateTime.Now };
        // InsertAndReturnIdAsync returns the new row's id, which is positive.
        long id = await repository.InsertAndReturnIdAsync(log);
        Assert.True(id > 0);

        // UpdateStatusAsync returns the affected row count, which is 0 for an unknown id.
        Assert.Equal(0, await repository.UpdateStatusAsync(id + 1000, SendStatus.Success, "无此记录"));
        // A null description is stored as an empty string, and Success sets IsSuccess and
        // ReplyTime; a later Cancelled clears IsSuccess but keeps that ReplyTime.
        await repository.UpdateStatusAsync(id, SendStatus.Success, null!);
        var succeeded = await repository.FirstOrDefaultAsync(x => x.IdNo == id);
        Assert.True(succeeded.IsSuccess);
        Assert.Equal("", succeeded.Description);
        Assert.NotNull(succeeded.ReplyTime);
        await repository.UpdateStatusAsync(id, SendStatus.Cancelled, "取消");
        var cancelled = await repository.FirstOrDefaultAsync(x => x.IdNo == id);
        Assert.False(cancelled.IsSuccess);
        Assert.Equal(succeeded.ReplyTime, cancelled.ReplyTime);
    }

    [Fact]
    public async Task AutoReplyLog_FailedRetryableGuardedIncrementAndClearExpired()
    {
        var (_, pathProvider) = await TestShop.NewAsync();
        var repository = new XhsAutoReplyLogRepository(pathProvider);
        var older = new XhsAutoReplyLog { SessionId = "older", CreateTime = DateTime.Now.AddDays(-10) };
        var newer = new XhsAutoReplyLog { SessionId = "newer", CreateTime = DateTime.Now };
        // exhausted starts with RetryCount 3, and all three logs are marked Failed right after
        // insert.
        var exhausted = new XhsAutoReplyLog { SessionId = "exhausted", RetryCount = 3, CreateTime = DateTime.Now };
        foreach (var log in new[] { older, newer, exhausted })
        {
            await repository.InsertAsync(log);
            await repository.UpdateStatusAsync(log.IdNo, SendStatus.Failed, "失败");
        }

        // The first argument caps the rows and the second is the retry limit. exhausted, already
        // at 3, is left out, results run oldest first, and a cap of 1 keeps only older.
        Assert.Equal(["older", "newer"], (await repository.GetFailedRetryableLogsAsync(10, 3)).Select(l => l.SessionId));
        Assert.Equal(["older"], (await repository.GetFailedRetryableLogsAsync(1, 3)).Select(l => l.SessionId));

        var current = await repository.FirstOrDefaultAsync(x => x.IdNo == newer.IdNo);
        // The increment is guarded by the copy passed in: the fresh read succeeds, then newer is
        // stale and its call returns false, leaving RetryCount at 1.
        Assert.True(await repository.IncrementRetryCountAsync(current));
        Assert.False(await repository.IncrementRetryCountAsync(newer));
        Assert.Equal(1, (await repository.FirstOrDefaultAsync(x => x.IdNo == newer.IdNo)).RetryCount);

        // ClearExpiredAsync(7) removes only the 10-day-old log, and the rest come back in insert
        // order.
        Assert.Equal(1, await repository.ClearExpiredAsync(7));
        Assert.Equal(["newer", "exhausted"], (await repository.QueryAllAsync()).Select(l => l.SessionId));
    }
}
