// Stand-in for the DeltaDNA SDK's Transaction: the "transaction" event with what was received, what was spent and the receipt.
namespace DeltaDNA
{
    public class Transaction<T> : GameEvent<T> where T : Transaction<T>
    {
        public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base("transaction")
        {
            AddParam("transactionName", name);
            AddParam("transactionType", type);
            AddParam("productsReceived", productsReceived);
            AddParam("productsSpent", productsSpent);
        }

        public T SetTransactionId(string transactionId)
        {
            return AddParam("transactionID", transactionId);
        }

        public T SetServer(string server)
        {
            return AddParam("transactionServer", server);
        }

        public T SetReceipt(string receipt)
        {
            return AddParam("transactionReceipt", receipt);
        }

        public T SetReceiptSignature(string receiptSignature)
        {
            return AddParam("transactionReceiptSignature", receiptSignature);
        }

        public T SetProductId(string productId)
        {
            return AddParam("productID", productId);
        }
    }

    public class Transaction : Transaction<Transaction>
    {
        public Transaction(string name, string type, Product productsReceived, Product productsSpent) : base(name, type, productsReceived, productsSpent)
        {
        }
    }
}
