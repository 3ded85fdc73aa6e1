/*
 * Drives the shared test host over HTTP to check the shop API end to end: users, auto-reply items,
 * order IM messages, auto-reply logs, JSON configs and the console-log stream. Requests go through
 * HostFixture. Its GetAsync throws on a non-success status, while SendAsync and PostAsync parse
 * whatever body comes back. So each test picks the helper that matches how an endpoint reports
 * errors. Some tests seed rows straight through repositories built on the host's own path
 * provider, then read them back through the API. Counts asserted here, such as totalCount, assume
 * the tables start empty in the shared host.
 */
using System.Net;
using System.Text;
using Ixtavik.Client.Core.Enums;
using Ixtavik.Client.Core.Repositorys;
using Ixtavik.Client.Core.Security;
using Ixtavik.Client.Example;
using Ixtavik.WebSocket.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace Ixtavik.Client.Core.Tests;

/// <summary>
/// Joins the Host collection, so it gets the one HostFixture instance and runs serially with the
/// other host tests.
/// </summary>
[Collection("Host")]
public class ApiTests(HostFixture fixture)
{
    [Fact]
    public async Task Users_CreateListGetUpdateCheckDelete()
    {
        // An eight-hex-digit GUID suffix keeps the name unique, so the check-name answers below
        // reflect only this test's user.
        string name = "u" + Guid.NewGuid().ToString("N")[..8];
        var created = await fixture.Client.PostAsync("/api/User", Json(new { name, email = "a@b.com" }));
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // The new user's id is read from data.id of the 201 body, and the later PUT, GET and
        // DELETE calls all address it.
        int id = (int)JObject.Parse(await created.Content.ReadAsStringAsync())["data"]!["id"]!;
        // A second create carrying a malformed email is refused with 400; the raw client is used
        // so the status code can be checked.
        var badEmail = await fixture.Client.PostAsync("/api/User", Json(new { name, email = "bad" }));
        Assert.Equal(HttpStatusCode.BadRequest, badEmail.StatusCode);

        Assert.Contains((await fixture.GetAsync("/api/User"))["data"]!, u => (string)u["name"]! == name);
        // The PUT carries only phone, and the next two checks show it is a partial update that
        // leaves email as created.
        await fixture.SendAsync(HttpMethod.Put, $"/api/User/{id}", new { phone = "123" });
        var user = (await fixture.GetAsync($"/api/User/{id}"))["data"]!;
        Assert.Equal("123", (string)user["phone"]!);
        Assert.Equal("a@b.com", (string)user["email"]!);
        // check-name answers true while a user with that name exists and false once it is deleted.
        Assert.True((bool)(await fixture.GetAsync($"/api/User/check-name/{name}"))["data"]!);

        await fixture.SendAsync(HttpMethod.Delete, $"/api/User/{id}");
        // A deleted user yields a real 404 status, so the raw client is used here, because
        // fixture.GetAsync would throw on it.
        Assert.Equal(HttpStatusCode.NotFound, (await fixture.Client.GetAsync($"/api/User/{id}")).StatusCode);
        Assert.False((bool)(await fixture.GetAsync($"/api/User/check-name/{name}"))["data"]!);
    }

    [Fact]
    public async Task AutoReplyItems_FilterPageGetUpdateDelete()
    {
        // Seeds one enabled keyword item and one disabled first-reply item; enable is sent as 1
        // and 0 but filtered below as true and false.
        await fixture.PostAsync("/api/AutoReplyItem/Add", new { arType = ArType.Keyword, keyword = "价格", replyContent = "请看详情", enable = 1 });
        await fixture.PostAsync("/api/AutoReplyItem/Add", new { arType = ArType.FirstReply, keyword = "你好", replyContent = "欢迎光临", enable = 0 });

        var all = (await fixture.GetAsync("/api/AutoReplyItem/GetList"))["data"]!;
        Assert.Equal(2, (int)all["totalCount"]!);
        // The keyword item is kept as a JToken so it can be edited and sent back whole to Update.
        var first = all["items"]!.Single(i => (string)i["keyword"]! == "价格");
        long id = (long)first["idNo"]!;
        // Each filter picks out exactly one seed: arType matches the first-reply item, keyword=详情
        // matches the other item through its reply content rather than its keyword, and
        // enable=false matches the item stored with 0.
        Assert.Equal("你好", Keywords(await fixture.GetAsync("/api/AutoReplyItem/GetList?arType=FirstReply")).Single());
        Assert.Equal("价格", Keywords(await fixture.GetAsync("/api/AutoReplyItem/GetList?keyword=详情")).Single());
        Assert.Equal("你好", Keywords(await fixture.GetAsync("/api/AutoReplyItem/GetList?enable=false")).Single());
        // Page 2 of size 1 holds one item, while totalCount still counts both matches rather than
        // the page.
        var secondPage = (await fixture.GetAsync("/api/AutoReplyItem/GetList?page=2&pageSize=1"))["data"]!;
        Assert.Single(secondPage["items"]!);
        Assert.Equal(2, (int)secondPage["totalCount"]!);
        // Pages are 1-based; page=0 is refused with a 400 status.
        Assert.Equal(HttpStatusCode.BadRequest, (await fixture.Client.GetAsync("/api/AutoReplyItem/GetList?page=0")).StatusCode);

        first["keyword"] = "价钱";
        // Update takes the full item, idNo included, and reports success in the body.
        Assert.True((bool)(await fixture.SendAsync(HttpMethod.Put, "/api/AutoReplyItem/Update", first))["success"]!);
        Assert.Equal("价钱", (string)(await fixture.GetAsync($"/api/AutoReplyItem/GetById/{id}"))["data"]!["keyword"]!);

        Assert.True((bool)(await fixture.SendAsync(HttpMethod.Delete, $"/api/AutoReplyItem/Delete/{id}"))["success"]!);
        // A missing item comes back with a success status and errorCode NOT_FOUND in the body,
        // which is why fixture.GetAsync does not throw here.
        Assert.Equal("NOT_FOUND", (string)(await fixture.GetAsync($"/api/AutoReplyItem/GetById/{id}"))["errorCode"]!);
        Assert.Equal("INVALID_INPUT", (string)(await fixture.PostAsync("/api/AutoReplyItem/BatchDelete", Array.Empty<int>()))["errorCode"]!);
        // id is already deleted and id + 1 is taken to be the second seeded item, so the batch
        // reports 1 row removed and the list ends up empty.
        Assert.Equal(1, (int)(await fixture.PostAsync("/api/AutoReplyItem/BatchDelete", new[] { id, id + 1 }))["data"]!);
        Assert.Equal(0, (int)(await fixture.GetAsync("/api/AutoReplyItem/GetList"))["data"]!["totalCount"]!);
    }

    [Fact]
    public async Task OrderMessages_FilterDisableResendDelete()
    {
        // Messages go in through a repository on the host's own path provider, so the API reads
        // the same database; InsertAsync fills in each entity's IdNo used below.
        var repository = new XhsOrderImMsgRepository(fixture.PathProvider);
        var yesterday = DateTime.Now.AddDays(-1);
        var old = new XhsOrderImMsgEntity { Tid = "T1", ShopId = "S1", Enable = true, CreateTime = yesterday };
        var recent = new XhsOrderImMsgEntity { Tid = "T2", ShopId = "S2", Enable = true, CreateTime = DateTime.Now };
        var voided = new XhsOrderImMsgEntity { Tid = "T3", ShopId = "S2", Enable = true, CreateTime = DateTime.Now };
        foreach (var message in new[] { old, recent, voided })
            await repository.InsertAsync(message);

        Assert.Equal(["T1"], Tids(await fixture.GetAsync("/api/OrderImMsg/GetList?tid=T1")));
        // shopId=S2 matches both S2 messages.
        Assert.Equal(2, Tids(await fixture.GetAsync("/api/OrderImMsg/GetList?shopId=S2")).Count);
        // An endTime one minute after yesterday's timestamp keeps only the old message; the value
        // is sent as yyyy-MM-dd HH:mm:ss.
        Assert.Equal(["T1"], Tids(await fixture.GetAsync($"/api/OrderImMsg/GetList?endTime={yesterday.AddMinutes(1):yyyy-MM-dd HH:mm:ss}")));
        // Page 3 of size 1 still has a row, which needs all three seeded messages present.
        Assert.Single(Tids(await fixture.GetAsync("/api/OrderImMsg/GetList?page=3&pageSize=1")));
        Assert.Equal("T2", (string)(await fixture.GetAsync($"/api/OrderImMsg/GetById/{recent.IdNo}"))["data"]!["tid"]!);

        // Once disabled, a message's Resend fails with MESSAGE_DISABLED, while an enabled message
        // still resends.
        Assert.True((bool)(await fixture.PostAsync($"/api/OrderImMsg/Disable/{voided.IdNo}", new { }))["success"]!);
        Assert.Equal("MESSAGE_DISABLED", (string)(await fixture.PostAsync($"/api/OrderImMsg/Resend/{voided.IdNo}", new { }))["errorCode"]!);
        Assert.True((bool)(await fixture.PostAsync($"/api/OrderImMsg/Resend/{recent.IdNo}", new { }))["success"]!);
        // BatchResend reports how many messages it queued: two of the three, with the disabled one
        // skipped.
        Assert.Equal(2, (int)(await fixture.PostAsync("/api/OrderImMsg/BatchResend", new[] { old.IdNo, recent.IdNo, voided.IdNo }))["data"]!);
        // The queue log is written asynchronously, so the test polls for the entry that names the
        // recent message and its order.
        await WaitForUserLogAsync($"消息 {recent.IdNo}（订单 T2）已加入发送队列");

        Assert.True((bool)(await fixture.SendAsync(HttpMethod.Delete, $"/api/OrderImMsg/Delete/{old.IdNo}"))["success"]!);
        Assert.Equal("NOT_FOUND", (string)(await fixture.GetAsync($"/api/OrderImMsg/GetById/{old.IdNo}"))["errorCode"]!);
        // With old deleted, BatchDelete of the other two reports 2.
        Assert.Equal(2, (int)(await fixture.PostAsync("/api/OrderImMsg/BatchDelete", new[] { recent.IdNo, voided.IdNo }))["data"]!);
    }

    [Fact]
    public async Task AutoReplyLogs_FilterGetDelete()
    {
        var repository = new XhsAutoReplyLogRepository(fixture.PathProvider);
        // a is two hours old and has a buyer nick; b is current and has none.
        var a = new XhsAutoReplyLog { SessionId = "s1", BuyerNick = "小明", MsgContent = "多少钱", CreateTime = DateTime.Now.AddHours(-2) };
        var b = new XhsAutoReplyLog { SessionId = "s2", MsgContent = "发货了吗", CreateTime = DateTime.Now };
        await repository.InsertAsync(a);
        await repository.InsertAsync(b);

        // buyerNick and msgContent match a fragment of the stored text.
        Assert.Equal(["s1"], Sessions(await fixture.GetAsync("/api/AutoReplyLog/GetList?buyerNick=明")));
        Assert.Equal(["s2"], Sessions(await fixture.GetAsync("/api/AutoReplyLog/GetList?msgContent=发货")));
        Assert.Equal(["s2"], Sessions(await fixture.GetAsync("/api/AutoReplyLog/GetList?sessionId=s2")));
        // A startTime one hour ago excludes a, which is two hours old.
        Assert.Equal(["s2"], Sessions(await fixture.GetAsync($"/api/AutoReplyLog/GetList?startTime={DateTime.Now.AddHours(-1):yyyy-MM-dd HH:mm:ss}")));
        // Without filters the list is ordered newest first.
        Assert.Equal(["s2", "s1"], Sessions(await fixture.GetAsync("/api/AutoReplyLog/GetList")));
        Assert.Equal("多少钱", (string)(await fixture.GetAsync($"/api/AutoReplyLog/GetById/{a.IdNo}"))["data"]!["msgContent"]!);

        Assert.True((bool)(await fixture.SendAsync(HttpMethod.Delete, $"/api/AutoReplyLog/Delete/{a.IdNo}"))["success"]!);
        // Deleting the same id a second time returns NOT_FOUND in the body, which SendAsync reads
        // whatever the status.
        Assert.Equal("NOT_FOUND", (string)(await fixture.SendAsync(HttpMethod.Delete, $"/api/AutoReplyLog/Delete/{a.IdNo}"))["errorCode"]!);
        // With a already deleted, BatchDelete of both ids removes only b and reports 1.
        Assert.Equal(1, (int)(await fixture.PostAsync("/api/AutoReplyLog/BatchDelete", new[] { a.IdNo, b.IdNo }))["data"]!);
    }

    [Fact]
    public async Task Configs_DefaultOnFirstGet_SavedAfterSave()
    {
        // Reads the raw stored strings under each config's key, to see what the API persists.
        var store = new ShopConfigRepository<XhsShopDbContextLocator>(fixture.PathProvider);
        foreach (string name in new[] { "AutoShipConfig", "AutoShipReshipConfig", "AutoReplyConfig" })
        {
            // Nothing is stored before the first Get; Get both answers and persists a default, and
            // Save with an empty body succeeds.
            Assert.Null(await store.GetValueAsync(name));
            Assert.True((bool)(await fixture.GetAsync($"/api/{name}/Get"))["success"]!);
            Assert.NotNull(await store.GetValueAsync(name));
            Assert.True((bool)(await fixture.PostAsync($"/api/{name}/Save", new { }))["success"]!);
        }
        // The default AutoReplyConfig has skipReplyAfterIntervention turned on.
        Assert.True((bool)(await fixture.GetAsync("/api/AutoReplyConfig/Get"))["data"]!["skipReplyAfterIntervention"]!);

        await fixture.PostAsync("/api/AutoReplyConfig/Save", new { enablePaySend = true, enableRefundSuccessSend = true });

        var saved = (await fixture.GetAsync("/api/AutoReplyConfig/Get"))["data"]!;
        // After saving those two flags the option reads 1025, in camelCase through the API and in
        // PascalCase in the stored JSON.
        Assert.Equal(1025UL, (ulong)saved["reissuriMessageTypeOption"]!);
        Assert.Equal(1025UL, (ulong)JObject.Parse((await store.GetValueAsync("AutoReplyConfig"))!)["ReissuriMessageTypeOption"]!);

        // A second SQLite connection on the same Ixtavik.db file holds an exclusive transaction,
        // so the host's write fails and Save reports SAVE_ERROR; disposing the connection releases
        // the lock.
        using (var blocker = new SQLiteConnection(Path.Combine(fixture.PathProvider.GetRepositoryPath(), "Ixtavik.db")))
        {
            blocker.Execute("BEGIN EXCLUSIVE");
            var failed = await fixture.PostAsync("/api/AutoReplyConfig/Save", new { });
            Assert.Equal("SAVE_ERROR", (string)failed["errorCode"]!);
        }
    }

    [Fact]
    public async Task ConsoleLog_StreamsConnectedFirstReplyLogAndHeartbeat_ListPagesUserLogs()
    {
        // One 20-second token bounds every read, so a missing event fails the test instead of
        // hanging it.
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        using var stream = await fixture.Client.GetStreamAsync("/api/ConsoleLog/Subscribe", cancel.Token);
        using var reader = new StreamReader(stream);
        // Reads the next server-sent event: it skips the blank separator lines, drops the data:
        // prefix and parses the rest as JSON.
        async Task<JObject> NextAsync()
        {
            string? line;
            while ((line = await reader.ReadLineAsync(cancel.Token)) == "") { }
            return JObject.Parse(line!["data: ".Length..]);
        }

        // A new subscriber first gets a type 1 event, then a message whose data is the connected
        // text.
        Assert.Equal(1, (int)(await NextAsync())["type"]!);
        Assert.Equal("连接成功，实时日志已开启", (string)(await NextAsync())["data"]!);
        // Saving a config emits a type 3 log event carrying the save message, followed by a type 4
        // event.
        await fixture.PostAsync("/api/AutoShipConfig/Save", new { });
        var log = await NextAsync();
        Assert.Equal(3, (int)log["type"]!);
        Assert.Equal("自动发货配置已保存", (string)log["data"]!["message"]!);
        Assert.Equal(4, (int)(await NextAsync())["type"]!);

        // The same message also reaches the user log list, and the page echoes the requested size
        // of 1.
        var page = await WaitForUserLogAsync("自动发货配置已保存");
        Assert.Equal(1, (int)page["pageSize"]!);
    }

    /// <summary>日志经队列异步落库，轮询用户日志列表的第一页直到出现指定内容</summary>
    private async Task<JToken> WaitForUserLogAsync(string message)
    {
        // Each poll compares only the first item of page 1, 100 ms apart; i == 50 stops after 51
        // reads, about five seconds, and the assert then fails instead of the loop running
        // forever.
        for (int i = 0; ; i++)
        {
            var page = (await fixture.GetAsync("/api/ConsoleLog/GetList?page=1&pageSize=1"))["data"]!;
            if ((string?)page["items"]![0]?["message"] == message || i == 50)
            {
                Assert.Equal(message, (string)page["items"]![0]!["message"]!);
                return page;
            }
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Serializes a body for calls made on the raw client, where the status code is needed.
    /// </summary>
    private static StringContent Json(object body) => new(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    /// <summary>
    /// Keywords, Tids and Sessions each project one field of every item in data.items, in the order
    /// the API returned them.
    /// </summary>
    private static List<string> Keywords(JObject result) => result["data"]!["items"]!.Select(i => (string)i["keyword"]!).ToList();

    private static List<string> Tids(JObject result) => result["data"]!["items"]!.Select(i => (string)i["tid"]!).ToList();

    private static List<string> Sessions(JObject result) => result["data"]!["items"]!.Select(i => (string)i["sessionId"]!).ToList();
}
