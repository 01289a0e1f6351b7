/*
 * Plain data for the broadphase sweep.
 */
using SlimDX;

namespace LittleBigTable
{
    public class SAPCollisionPair
    {
        public int index1;
        public int index2;

        public SAPCollisionPair(int idx1, int idx2)
        {
            index1 = idx1;
            index2 = idx2;
        }
    }
    /// <summary>
    /// One interval endpoint on an axis: isS is true for the start, position minus radius, and
    /// false for the end.
    /// </summary>
    public class sValue
	{
		public float value;
        public int index;
        public bool isS;

        public sValue(float v, int idx, bool S)
		{
			value = v;
			index = idx;
            isS = S;
		}
	}
}
