/*
 * Shows or hides its own GameObject, keeping a flag so that a repeated Activate or Deactivate call
 * changes nothing.
 */
using UnityEngine;
using GarnoNo;




public class NotificationIcon : RGMonoBehaviour
{
    private bool isActive;

    public void Activate()
    {
        if (!isActive)
        {
            gameObject.SetActive(true);
            isActive = true;
        }
    }

    public void Deactivate()
    {
        if (isActive)
        {
            gameObject.SetActive(false);
            isActive = false;
        }
    }
}
