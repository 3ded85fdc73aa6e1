/*
 * Lets a session be suspended with a stated reason, resumed, and queried for whether it is active.
 */
namespace Ixtavik.Client.Core.Services.Session;

public interface ISessionStateManager
{
    bool IsActive { get; }

    string? SuspendReason { get; }

    void Suspend(string reason);

    void Resume();
}
