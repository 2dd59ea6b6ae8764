/*
 * A pooled UI ruby that is launched from a random position by a physics impulse and deactivated
 * once it falls below a fixed local height.
 */
using GarnoNo;
using UnityEngine;

public class UIRubyPiece : PoolableObject
{
    public override void CleanUp()
    {
      
    }

    public override void Init()
    {
       
    }

    private void Start()
    {
      
    }

    private void FixedUpdate()
    {
        if(this.transform.localPosition.y < -640)
        {
            Deactivate();
        }
    }

    public void StartAnimation()
    {
        this.transform.localPosition = new Vector3(Random.Range(-300, 300), Random.Range(-300, 200), 0);
        float scale = Random.Range(0.5f, 1f);

        this.transform.localScale = new Vector3(scale,scale,0);

        this.transform.rotation = Quaternion.Euler(0,0,Random.Range(-45f,45f));

        // Gives a magnitude of 0 to 199 with a random sign; the int overloads of Random.Range
        // exclude their maximum.
        int sideways = Random.Range(0, 200) * (Random.Range(0, 2) == 1 ? 1 : -1);
        int up = Random.Range(50, 600);

        rigidbody2d.AddForce(new Vector2(sideways, up));
        rigidbody2d.angularVelocity = Random.Range(-100, 100);
    }
}
