/*
 * Pairs a product id with its Unity IAP product type; the constructor only stores both.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPProduct
{
    public string id;
    public ProductType productType;
    public IAPProduct(string id, ProductType productType)
    {
        this.id = id;
        this.productType = productType;
    }
}
