/*
 * A pooled splash sprite with a random image and 40–70 % alpha, carried along the line by
 * FixedStep until it passes the disappear point.
 */
using GarnoNo;
using UnityEngine;
using System.Collections.Generic;

public class SplashEffect : PoolableObject
{
    [SerializeField] List<Sprite> splashSprites;

    float randomAlpha;

    public override void CleanUp()
    {
        iTween.Stop(gameObject);
    }

    public override void Init()
    {
        // Stopping tweens when the object is reused keeps a previous fade from carrying on.
        iTween.Stop(gameObject);
    }

    public void FixedStep(float lineSpeed)
    {
        // Moves the splash in world space, while the disappear check reads its local x.
        float x = transform.position.x + Time.fixedDeltaTime * lineSpeed;
        transform.position = new Vector3(x, transform.position.y, transform.position.z);

        if (transform.localPosition.x > MonoSingleton<GameManager>.Instance.Settings.CrushedItemsDisappearPoint)
        {
            Deactivate();
        }

    }

    void FadeOut()
    {
        iTween.Stop(gameObject);

        // After a 1.5 s delay, fades the alpha to 0 over 1.5 s. iTween calls OnAlphaUpdate and
        // Destroy by name, so renaming either method breaks the fade.
        iTween.ValueTo(gameObject, iTween.Hash("from", spriteRenderer.color.a, "to", 0f, "time", 1.5f, "delay", 1.5f, "onupdate", "OnAlphaUpdate", "onComplete", "Destroy"));
    }

    void OnAlphaUpdate(float newAlpha)
    {
        spriteRenderer.color = spriteRenderer.color.ChangeAlpha(newAlpha);
    }

    void Destroy()
    {
        Deactivate();
    }


    public void SetUp(Color color, int zOrder)
    {
        SetRandomSprite();
        SetColor(color);
        transform.SetZ(zOrder);
    }

    void SetRandomSprite()
    {
        spriteRenderer.sprite = splashSprites.GetRandom();
    }

    void SetColor(Color color)
    {
        randomAlpha = UnityEngine.Random.Range(40f, 70f) / 100f;
        spriteRenderer.color = color.ChangeAlpha(randomAlpha);
    }
}
