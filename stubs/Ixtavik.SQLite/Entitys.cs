// 替代件：代替外部包 Ixtavik.SQLite 的实体标记接口。
namespace Ixtavik.SQLite.Entitys
{
    /// <summary>SQLite 实体标记（TLocator 指明所属数据库）</summary>
    public interface ISQLiteEntity<TLocator>
    {
    }

    /// <summary>私有库实体标记</summary>
    public interface ISQLitePrivateEntity
    {
    }
}
