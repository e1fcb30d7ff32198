/*
 * Contract for opening, querying, closing and deleting a store database, and for checking whether
 * it exists.
 */
namespace welvorix.services.interfaces;

public interface IStoreDB {
    void Close();
    void DeleteDatabase();
    bool IsDatabasePresent();
    void OpenRead();
    void QueryTable();
}
