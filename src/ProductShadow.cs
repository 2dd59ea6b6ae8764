/*
 * A pooled shadow whose only behaviour is CalculateShadow, which copies a product's bounds into
 * its local scale and moves it to the product's world position.
 */
using GarnoNo;

using UnityEngine;

public class ProductShadow : PoolableObject
{
    #region Public methods

    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }

    #endregion
    private void Start()
    {
    }

    private void FixedUpdate()
    {
    }

    public void CalculateShadow(Vector3 productBounds, Vector3 productPosition)
    {
        transform.localScale = productBounds;
        transform.position = productPosition;
    }
}
