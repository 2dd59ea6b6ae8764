/*
 * Moves a pooled sprite item along x at lineSpeed per fixed step and deactivates it once past the
 * configured disappear point; SetUp resets sprite, scale and rotation before reuse.
 */
using GarnoNo;
using UnityEngine;

public class CrushedProduct : PoolableObject
{
    public override void CleanUp()
    {}

    public override void Init()
    {}

    public void FixedStep(float lineSpeed)
    {
        // Assumes one call per physics step: at fixedDeltaTime 0.02 and lineSpeed 3 the item moves
        // 0.06 units per call.
        float newX = transform.localPosition.x + (Time.fixedDeltaTime * lineSpeed);
        transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);

        if (transform.localPosition.x > GameManager.Instance.Settings.CrushedItemsDisappearPoint)
        {
            Deactivate();
        }

    }

    public void SetUp(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
        transform.localScale = Vector3.one;
        transform.localEulerAngles = Vector3.zero;
    }
}
