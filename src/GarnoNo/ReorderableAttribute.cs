using System;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Inspector hint for a ReorderableList field: element name and whether elements may be added,
    /// removed and dragged. No effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : PropertyAttribute
    {
        public ReorderableAttribute(string elementName, bool add, bool remove, bool draggable)
        {
        }
    }
}
