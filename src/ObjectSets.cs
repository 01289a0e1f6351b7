using System.Collections.Generic;

namespace LittleBigTable
{
    /// <summary>
    /// The table objects in the order they were added, so the last added lies on top.
    /// </summary>
    public class ObjectSets
    {
        private List<Object> objects = new List<Object>();

        public void AddObject(Object obj)
        {
            objects.Add(obj);
        }

        public void DeleteObject(Object obj)
        {
            objects.Remove(obj);
        }

        public int GetObjectCount()
        {
            return objects.Count;
        }

        public Object GetObjectByIndex(int index)
        {
            return objects[index];
        }
    }
}
