using System;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Inspector hint: the field is shown greyed out. No effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
