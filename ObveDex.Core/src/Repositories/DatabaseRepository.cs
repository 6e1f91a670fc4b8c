/*
 * The app's SQLite database (sqlite-net), shared as DatabaseRepository.Current once Init has opened
 * it. Besides plain table access it loads and saves an item "with children": each [List] property
 * holds the rows of another table whose [ForeignKey] property names the item's primary key
 * (SubscriptionItem.Services and ServiceItem.OwnerId).
 */
using System.Collections;
using System.Reflection;
using SQLite;

namespace ObveDex.Core;

/// <summary>
/// Marks a property that holds the item's rows of another table.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ListAttribute : Attribute
{
}

/// <summary>
/// Marks the property that holds the primary key of the owning item of the given type.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ForeignKeyAttribute(Type foreignType) : Attribute
{
    public Type ForeignType { get; } = foreignType;
}

public class DatabaseRepository
{
    public static DatabaseRepository Current { get; } = new DatabaseRepository();

    private SQLiteAsyncConnection connection;

    public void Init(string dbPath)
    {
        // Without FullMutex each call holds the connection's lock, so that a transaction (InsertAll) of one task
        // does not interleave with another's.
        connection = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
    }

    public Task CreateTablesAsync(List<Type> types)
    {
        return connection.CreateTablesAsync(CreateFlags.None, types.ToArray());
    }

    public Task<List<T>> LoadAllAsync<T>() where T : new()
    {
        return connection.Table<T>().ToListAsync();
    }

    public Task<T> LoadAsync<T>(object pk) where T : new()
    {
        return connection.FindAsync<T>(pk);
    }

    public Task ClearAsync<T>()
    {
        return connection.DeleteAllAsync<T>();
    }

    public Task DeleteAsync<T>(object pk)
    {
        return connection.DeleteAsync<T>(pk);
    }

    public Task InsertOrReplaceAsync<T>(T item)
    {
        return connection.InsertOrReplaceAsync(item);
    }

    /// <summary>Updates the item's row in T's table, also when the item is of a type derived from T.</summary>
    public Task UpdateAsync<T>(T item)
    {
        return connection.UpdateAsync(item, typeof(T));
    }

    public async Task InsertOrReplaceWithChildrenAsync<T>(T item)
    {
        await connection.InsertOrReplaceAsync(item);
        var pk = (await connection.GetMappingAsync(typeof(T))).PK.GetValue(item);

        foreach (var (property, childMapping, foreignKey) in await GetChildListsAsync<T>())
        {
            await connection.ExecuteAsync($"DELETE FROM \"{childMapping.TableName}\" WHERE \"{foreignKey.Name}\" = ?", pk);
            var children = (IEnumerable)property.GetValue(item) ?? Array.Empty<object>();
            foreach (var child in children)
            {
                foreignKey.SetValue(child, pk);
            }
            await connection.InsertAllAsync(children);
        }
    }

    public async Task<T> LoadWithChildrenAsync<T>(object pk) where T : new()
    {
        var item = await connection.FindAsync<T>(pk);
        if (item == null)
            return item;

        foreach (var (property, childMapping, foreignKey) in await GetChildListsAsync<T>())
        {
            var rows = await connection.QueryAsync(childMapping, $"SELECT * FROM \"{childMapping.TableName}\" WHERE \"{foreignKey.Name}\" = ?", pk);
            var children = (IList)Activator.CreateInstance(property.PropertyType);
            rows.ForEach(row => children.Add(row));
            property.SetValue(item, children);
        }
        return item;
    }

    /// <summary>
    /// Each [List] property of T with the table of its element type and that table's foreign-key
    /// column pointing at T.
    /// </summary>
    private async Task<List<(PropertyInfo, TableMapping, TableMapping.Column)>> GetChildListsAsync<T>()
    {
        var lists = new List<(PropertyInfo, TableMapping, TableMapping.Column)>();
        foreach (var property in typeof(T).GetProperties().Where(p => p.IsDefined(typeof(ListAttribute))))
        {
            var childType = property.PropertyType.GetGenericArguments()[0];
            var childMapping = await connection.GetMappingAsync(childType);
            var foreignKey = childType.GetProperties()
                .First(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == typeof(T));
            lists.Add((property, childMapping, childMapping.FindColumnWithPropertyName(foreignKey.Name)));
        }
        return lists;
    }
}
