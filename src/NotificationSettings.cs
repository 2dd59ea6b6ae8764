/*
 * A data asset holding a title and a list of three-part text entries; each entry's ToString
 * returns only its first part.
 */
using System.Collections.Generic;

using UnityEngine;



[System.Serializable]
public struct NotificationContext
{
    public string FirstPart;
    public string SecondPart;
    public string ThirdPart;

    public override string ToString()
    {
        return FirstPart;
    }
}

public class NotificationSettings : ScriptableObject
{
    public string Title;
    public List<NotificationContext> Contexts;
}
