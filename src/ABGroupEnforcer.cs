/*
 * Holds an enforcing flag and a group ID, which defaults to -1; Start does no work.
 */
using UnityEngine;
using GarnoNo;

public class ABGroupEnforcer : MonoBehaviour
{
    public bool IsEnforcing = false;
    public int EnforceGroupID = -1;

    void Start()
    {

    }
}
