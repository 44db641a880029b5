// Stand-in for Unity IAP (UnityEngine.Purchasing.Product, ProductDefinition, PurchaseFailureReason): product data only; nothing here ever reports a purchase as paid.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }
}
