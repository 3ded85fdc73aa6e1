/*
 * Supplies a single path string used for repository storage.
 */
namespace Ixtavik.Client.Core.Contracts.Interfaces;

/// <summary>
/// 仓储路径提供者。
/// </summary>
public interface IRepositoryPathProvider
{
    string GetRepositoryPath();
}
