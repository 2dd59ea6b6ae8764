using System;
using System.Collections.Generic;

namespace GarnoNo
{
    /// <summary>
    /// Serializable list wrapper; subclass it with a concrete T so the field serializes.
    /// </summary>
    [Serializable]
    public class ReorderableList<T>
    {
        public List<T> List = new List<T>();

        public T this[int index] => List[index];

        public List<T>.Enumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }
}
