using Ixtavik.Client.Core.Enums;

namespace Ixtavik.Client.Core.Services;

/// <summary>
///     防止同一店铺实例被多次初始化的互斥锁
///
///     使用命名 Mutex，Key 由平台 + 店铺 + 子账号组成，
///     平台之间互不影响（如拼多多和私域同时运行不冲突）。
/// </summary>
public abstract class ShopInstanceLock : IDisposable
{
    private System.Threading.Mutex? _mutex;
    private bool _acquired;
    private bool _disposed;

    /// <summary>
    ///     平台标识（由具体引擎提供，如 "Pinduoduo" / "Taobao"）
    /// </summary>
    protected abstract PlatformType Platform { get; }

    /// <summary>
    ///     尝试获取锁
    /// </summary>
    /// <param name="shopId"> 店铺ID </param>
    /// <param name="subAccountId">子账号ID</param>
    /// <returns> 获取成功返回 true </returns>
    public bool TryAcquire(string shopId, string? subAccountId = null)
    {
        if (_acquired) return true;
        if (string.IsNullOrEmpty(shopId))
            throw new ArgumentException("shopId 不能为空", nameof(shopId));

        var key = string.IsNullOrEmpty(subAccountId) ? "main" : subAccountId;
        // The Global\ prefix makes the name visible across all sessions on the machine. The
        // platform is part of the name, so the same shop ID on two platforms does not collide.
        var name = $@"Global\Ixtavik_Shop_{Platform}_{shopId}_{key}";
        // createdNew is false when another process already holds this name; only then is the lock
        // treated as not acquired.
        _mutex = new System.Threading.Mutex(true, name, out var createdNew);
        _acquired = createdNew;
        if (!createdNew)
        {
            // Dropping the handle right away keeps a failed attempt from holding a reference to
            // the other owner's mutex.
            _mutex.Dispose();
            _mutex = null;
        }

        return _acquired;
    }

    /// <summary>
    ///     释放锁
    /// </summary>
    public void Release()
    {
        if (_acquired && _mutex != null)
            try
            {
                // ReleaseMutex throws when called from a thread other than the one that acquired
                // it, which can happen after an await.
                _mutex.ReleaseMutex();
            }
            catch (System.ApplicationException)
            {
                // 忽略非当前线程持有的 Mutex 异常
            }

        // State is reset even if the release threw, so the handle is always closed.
        _acquired = false;
        _mutex?.Dispose();
        _mutex = null;
    }

    /// <summary>
    ///     是否持有锁
    /// </summary>
    public bool IsLocked => _acquired;

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        Release();
    }
}
