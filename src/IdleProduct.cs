/*
 * Drives one pooled product on the conveyor: it moves under physics until it enters the trigger of
 * a descending press, then stops and is squashed or timed until it crushes and goes back to the
 * pool. SetIdleProductDetails picks the sprite tier, the sprite and the shadow, and must run
 * before the first FixedUpdate because CalculateShadow uses the shadow on every physics step.
 * OnTriggerEnter2D records the press, adds this product's MinusFactor to it and fires OnStucked.
 * OnCollision removes that MinusFactor again, fires OnCrushed and deactivates the product. Stuck
 * and crush sounds share a static cooldown across all products.
 */
using System.Linq;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

public class IdleProduct : PoolableObject
{
    public bool CanMove { get; private set; }
    public ProductDetail ProductDetail { get; set; }
    public float LinePos { get; set; }

    public UnityAction<IdleProduct> OnCrushed;
    public UnityAction<IdleProduct> OnStucked;

    IdleProductDetails idleProductDetails;
    GameObject crushingArea;
    float destY;
    ProductShadow shadow;
    SpriteDetail selectedSprite;
    /// <summary>
    /// Shared by every product: the last played sound and the time it played let a repeat of the
    /// same sound within dontPlayCoolDown (0.05 s) be skipped.
    /// </summary>
    static AudioTypes lastPlayedSound = 0;
    SoundObject productStuckSound = null;

    static float lastSoundPlayedAt;
    float dontPlayCoolDown = 0.05f;

    float crushWaitTimer = 0;
    MachineMoving lastPressedMachine = null;
    public IdleProductDetails GetProductDetails()
    {
        return idleProductDetails;
    }

    public override void CleanUp()
    {
        // Subscribers are dropped so that a reused pooled instance never reports to the listeners
        // of its previous life.
        OnCrushed = null;
        OnStucked = null;

        if (shadow != null) shadow.Deactivate();
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
    }

    public override void Init()
    {
        transform.localPosition = new Vector3(0, 0.5f, 0);
        CanMove = true;
        rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
        // The layer is reset here because OnTriggerEnter2D switches it to CrushingProduct.
        gameObject.layer = LayerMask.NameToLayer("Product");
    }

    void AttachShadow()
    {
        shadow = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<ProductShadow>(string.Empty);
        shadow.transform.SetParent(transform.parent, false);
        shadow.transform.position = transform.position;
    }

    public void SetIdleProductDetails(IdleProductDetails idleProductDetails)
    {
        this.idleProductDetails = idleProductDetails;

        // The tier index is only asked for when there are several sprite details, and it is then
        // clamped to the last one; for example, 3 details and an index of 5 give index 2.
        // SpriteDetails must hold at least one entry.
        int index = 0;
        if (idleProductDetails.Setup.ObjectDetail.SpriteDetails.Count > 1)
        {
            index = idleProductDetails.GetTargetPowerMultiplierIndex();
        }

        if(index >= idleProductDetails.Setup.ObjectDetail.SpriteDetails.Count)
        {
            index = idleProductDetails.Setup.ObjectDetail.SpriteDetails.Count - 1;
        }

        ProductDetail = idleProductDetails.Setup.ObjectDetail.SpriteDetails.ElementAt(index);
        selectedSprite = ProductDetail.SelectRandomSprite();
        ProductDetail.SelectRandomSprite();
        spriteRenderer.sprite = GetLastSelectedSprite().Image;
        AttachShadow();
    }

    void FixedUpdate()
    {
        CalculateShadow();

        if(CanMove)
        {
            if(transform.localPosition.x > 11.5f)
            {
                this.Deactivate();
            }
        }
        else
        {
            float scaleX = 1;
            float extendAmount = 1;

            if(ProductDetail.CrushType == ProductCrushType.LineCollision)
            {
                // The gap between the press and the line, capped at 1, becomes the vertical scale.
                extendAmount = Mathf.Min (1, crushingArea.transform.position.y - LinePos);

                // If the press has risen so that the gap is larger than the current scale, the
                // product crushes at once instead of growing back.
                if(transform.localScale.y < extendAmount)
                {
                    OnCollision();
                    return;
                }

                // An extend of 1 maps to progress 0 and an extend of 0 maps to progress 1; with
                // HorizontalExtendMultiplier 0.6 and extend 0.5, scaleX = 1.3.
                float squashProgress = Mathf.InverseLerp(1, 0, extendAmount);
                float maxExtend = 1 + ProductDetail.HorizontalExtendMultiplier;

                scaleX = Mathf.Lerp (1, maxExtend, squashProgress);

                transform.localScale = new Vector3(scaleX, extendAmount, 1);
                // Keeps the bottom edge at destY, which was captured when the product got stuck,
                // so the squash happens from the top down.
                transform.SetY(destY + spriteRenderer.bounds.size.y * 0.5f);

                if(transform.localScale.y <= ProductDetail.LimitCollision)
                {
                    OnCollision();
                }
            }
            else if (ProductDetail.CrushType == ProductCrushType.Timed)
            {
                // Timed products ignore where the press is and crush once CrushTime of fixed time
                // has built up.
                crushWaitTimer += TimeManager.FixedDeltaTime;
                if(crushWaitTimer >= ProductDetail.CrushTime)
                {
                    OnCollision();
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(!gameObject.activeInHierarchy) {return;}

        if (CanMove && collision.CompareTag("CrushingArea"))
        {
            MachineMoving machine = collision.GetComponent<CollisionTracker>().MachineMoving;

            if(machine.IsGoingDown)
            {
                CanMove = false;
                crushingArea = collision.gameObject;
                lastPressedMachine = machine;
                // This is balanced by the subtraction in OnCollision; lastPressedMachine must be
                // set here before OnCollision can run.
                lastPressedMachine.MinusFactor += ProductDetail.MinusFactor;
                if (OnStucked != null)
                {
                    OnStucked(this);
                    bool playedTooRecently = ProductDetail.StuckSound == lastPlayedSound && Time.time - lastSoundPlayedAt < dontPlayCoolDown;
                    // Special products always play the sound. Other products play it only when
                    // they are active on the current floor, the camera is not zoomed out, and the
                    // same sound did not play in the last 0.05 s.
                    if(ProductDetail.IsSpecialProduct || MarketManager.ItemActiveInCurrentFloor(this) && !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut && !playedTooRecently)
                    {
                        productStuckSound = SoundManager.PlaySound(ProductDetail.StuckSound, UnityEngine.Random.Range(0.9f, 1.1f));
                        lastPlayedSound = ProductDetail.StuckSound;
                        lastSoundPlayedAt = Time.time;
                    }
                }

                crushWaitTimer = 0;
                // The bottom edge of the sprite in world space, used as the squash anchor in
                // FixedUpdate.
                destY = transform.position.y - spriteRenderer.bounds.size.y * 0.5f;
                rigidbody2d.bodyType = RigidbodyType2D.Dynamic;
                rigidbody2d.velocity = Vector2.zero;
                gameObject.layer = LayerMask.NameToLayer("CrushingProduct");
            }
        }
    }

    protected virtual void OnCollision()
    {
        lastPressedMachine.MinusFactor -= ProductDetail.MinusFactor;
        if (OnCrushed != null)
        {
            OnCrushed(this);

            // The stuck sound, if one is playing, is stopped before the crush sound starts.
            if(productStuckSound != null) productStuckSound.Stop();
            productStuckSound = null;

            bool playedTooRecently = ProductDetail.CrushSound == lastPlayedSound && Time.time - lastSoundPlayedAt < dontPlayCoolDown;
            if(ProductDetail.IsSpecialProduct || MarketManager.ItemActiveInCurrentFloor(this) && !MonoSingleton<GameManager>.Instance.CameraZoomHandler.IsZoomedOut && !playedTooRecently)
            {
                SoundManager.PlaySound(ProductDetail.CrushSound, UnityEngine.Random.Range(0.9f, 1.1f));
                lastPlayedSound = ProductDetail.CrushSound;
                lastSoundPlayedAt = Time.time;
            }
        }
        // The product deactivates even when OnCrushed has no subscriber.
        Deactivate();
    }

    void CalculateShadow()
    {
        shadow.CalculateShadow(spriteRenderer.bounds.extents, new Vector3(transform.position.x, LinePos, 0));
    }

    public SpriteDetail GetLastSelectedSprite()
    {
        return selectedSprite;
    }

    public Color GetColor()
    {
        // Picks a new random colour on each call.
        return selectedSprite.GetRandomColor();
    }
}
