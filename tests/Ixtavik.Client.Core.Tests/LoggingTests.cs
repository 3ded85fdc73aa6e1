/*
 * Exercises the logging pipeline on a test shop. LogWriter fans each kind of log out to file,
 * database and console targets. The database side goes through one shared repository from
 * LogEntryRepositoryFactory. The console target is an async stream of SSE messages that opens with
 * a connected message and a first-reply message before any log. A second test checks that database
 * entries are cleared by age.
 */
using Ixtavik.Client.Core.Contracts.Interfaces;
using Ixtavik.Client.Core.Logging;
using Ixtavik.Client.Core.Logging.Targets;
using Ixtavik.Client.Core.Sse;
using IxtavikClientBase.Interfaces;
using IxtavikClientBase.Logging;

namespace Ixtavik.Client.Core.Tests;

public class LoggingTests
{
    [Fact]
    public async Task LogWriter_RoutesEachKindToItsTargets()
    {
        var (context, _) = await TestShop.NewAsync();
        var contextProvider = new LogContextProvider(new Lazy<IShopContext>(() => context));
        var repositoryFactory = new LogEntryRepositoryFactory(contextProvider);
        // Four concurrent GetOrCreateAsync calls return one instance, so the factory creates the
        // repository only once.
        var repositories = await Task.WhenAll(Enumerable.Range(0, 4).Select(_ => repositoryFactory.GetOrCreateAsync()));
        Assert.All(repositories, r => Assert.Same(repositories[0], r));
        var console = new ConsoleLogTarget();
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // Subscribing before anything is written means the console logs below follow the two
        // opening messages.
        await using var stream = console.SubscribeAsync(cancel.Token).GetAsyncEnumerator();
        await stream.MoveNextAsync();
        Assert.IsType<SseConnectedMessage>(stream.Current);
        await stream.MoveNextAsync();
        Assert.IsType<SseFirstReplyMessage<string>>(stream.Current);

        // Every check below comes after Dispose, which they rely on to have all entries written
        // out.
        var writer = new LogWriter(contextProvider, [new FileLogTarget(contextProvider), new DatabaseLogTarget(repositoryFactory), console]);
        // Routing, as checked below: WriteLog goes to file and database as RunLog. WriteConsoleLog
        // goes to the console only, unless Database is flagged, and then also to the database as
        // UserLog. WriteAuditLog writes its first text to file and database as RunLog and its
        // second to the database as UserLog and to the console. Both audit rows share one
        // CorrelationId and CreateTime.
        writer.WriteLog("运行日志");
        writer.WriteConsoleLog("控制台日志");
        writer.WriteConsoleLog("控制台入库", LogLevel.Warning, LogTargetFlags.Database);
        writer.WriteAuditLog("审计运行", "审计操作");
        writer.Dispose();

        // The log file sits under Logs, then the shop id, named by date, relative to the working
        // directory; LogPath is its folder, and each line ends with the message and contains the
        // version.
        string file = Path.Combine("Logs", context.ShopId, $"{DateTime.Now:yyyyMMdd}.log");
        Assert.Equal(contextProvider.LogPath, Path.GetDirectoryName(file));
        var fileLines = File.ReadAllLines(file);
        Assert.Equal(2, fileLines.Length);
        Assert.EndsWith("运行日志", fileLines[0]);
        Assert.Contains(contextProvider.Version, fileLines[0]);
        Assert.EndsWith("审计运行", fileLines[1]);

        var entries = await (await repositoryFactory.GetOrCreateAsync()).Entities.OrderBy(e => e.IdNo).ToListAsync();
        Assert.Equal(
            [("运行日志", LogType.RunLog), ("控制台入库", LogType.UserLog), ("审计运行", LogType.RunLog), ("审计操作", LogType.UserLog)],
            entries.Select(e => (e.Message, e.LogType)));
        Assert.NotNull(entries[2].CorrelationId);
        Assert.Equal(entries[2].CorrelationId, entries[3].CorrelationId);
        Assert.Equal(entries[2].CreateTime, entries[3].CreateTime);

        var streamed = new List<string>();
        // Messages of other types are skipped until three console logs have arrived.
        while (streamed.Count < 3 && await stream.MoveNextAsync())
            if (stream.Current is SseBusinessMessage<ConsoleLogEvent> log)
                streamed.Add(log.Data.Message);
        Assert.Equal(["控制台日志", "控制台入库", "审计操作"], streamed);
    }

    [Fact]
    public async Task LogEntryRepository_ClearExpiredKeepsRecentEntries()
    {
        var (context, _) = await TestShop.NewAsync();
        // The repository is built directly on the shop's log folder and initialized before the
        // inserts.
        var repository = new ShopLogEntryRepository(Path.Combine("Logs", context.ShopId));
        await repository.InitializeAsync();
        await repository.InsertAsync(new LogEntry { LogLevel = LogLevel.Information, Message = "旧", CreateTime = DateTime.Now.AddDays(-8) });
        await repository.InsertAsync(new LogEntry { LogLevel = LogLevel.Information, Message = "新", CreateTime = DateTime.Now });

        // ClearExpiredAsync(7) drops the entry that is 8 days old and keeps the current one.
        await repository.ClearExpiredAsync(7);

        Assert.Equal(["新"], (await repository.QueryAllAsync()).Select(e => e.Message));
    }
}
