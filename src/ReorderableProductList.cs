/*
 * Concrete serializable list of product details, built on the generic reorderable list.
 */
using GarnoNo;

[System.Serializable]
public class ReorderableProductList : ReorderableList<IdleProductDetails>
{
}
