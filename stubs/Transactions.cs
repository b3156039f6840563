// Stand-in for the maker's Melsabex.Transactions library, which can't be had here.
using System;
using System.Transactions;

namespace Melsabex.Transactions
{
    public class TxScope : IDisposable
    {
        private readonly TransactionScope scope;

        public TxScope(TransactionScopeOption option)
        {
            scope = new TransactionScope(option);
        }

        public void Complete()
        {
            scope.Complete();
        }

        public void Dispose()
        {
            scope.Dispose();
        }
    }
}
