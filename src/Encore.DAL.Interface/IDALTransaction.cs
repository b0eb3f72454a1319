/*
 * Contract for beginning, committing and rolling back a data access transaction.
 */
namespace Encore.DAL.Interface
{
    public interface IDALTransaction
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
    }
}
