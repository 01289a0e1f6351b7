/*
 * Finds which objects' bounding spheres overlap, using sweep and prune on each axis. Update turns
 * each object's position and radius into a start value and an end value on each axis, sorts the
 * three lists, and lets ExtractOverlapping sweep each list to record the pairs that overlap on
 * that axis. IntegrateXYZ keeps the pairs found on all three axes and appends them to indexInv.
 * Update clears the per-axis data itself, but only Clear empties indexInv, so results add up
 * across Update calls until Clear is called.
 */
using System;
using System.Collections.Generic;
using SlimDX;

namespace LittleBigTable
{
    public class Broadphase
    {
        private List<sValue> listSEX;
        private List<sValue> listSEY;
        private List<sValue> listSEZ;
        private List<int>[] indexInvX;
        private List<int>[] indexInvY;
        private List<int>[] indexInvZ;
        /// <summary>
        /// Entry j lists every lower index i whose box overlaps object j on X, Y and Z. The arrays
        /// are sized once from the constructor's object count, so Update must not get a longer
        /// list.
        /// </summary>
        public List<int>[] indexInv;


        

        public void Update(List<ZD3DObject> ObjList)
        {
            int i = 0;
            
            for (; i < ObjList.Count; i++)
            {
                listSEX.Add(new sValue(ObjList[i].Position.X - ObjList[i].Radius, i, true));
                listSEY.Add(new sValue(ObjList[i].Position.Y - ObjList[i].Radius, i, true));
                listSEZ.Add(new sValue(ObjList[i].Position.Z - ObjList[i].Radius, i, true));

                listSEX.Add(new sValue(ObjList[i].Position.X + ObjList[i].Radius, i, false));
                listSEY.Add(new sValue(ObjList[i].Position.Y + ObjList[i].Radius, i, false));
                listSEZ.Add(new sValue(ObjList[i].Position.Z + ObjList[i].Radius, i, false));
            }
            // List.Sort is unstable, so an end and a start with equal values can come in either
            // order, and spheres that just touch may or may not be reported.
            listSEX.Sort((sValue p1, sValue p2) => { return p1.value.CompareTo(p2.value); });
            listSEY.Sort((sValue p1, sValue p2) => { return p1.value.CompareTo(p2.value); });
            listSEZ.Sort((sValue p1, sValue p2) => { return p1.value.CompareTo(p2.value); });

            ExtractOverlapping(listSEX, ObjList, indexInvX);
            ExtractOverlapping(listSEY, ObjList, indexInvY);
            ExtractOverlapping(listSEZ, ObjList, indexInvZ);

            listSEX.Clear();
            listSEY.Clear();
            listSEZ.Clear();

            IntegrateXYZ(ObjList.Count);

           
            i = 0;
            for (; i < ObjList.Count; i++)
            {
                indexInvX[i].Clear();
                indexInvY[i].Clear();
                indexInvZ[i].Clear();
            }
        }
        public Broadphase(List<ZD3DObject> ObjList)
        {
            listSEX = new List<sValue>();
            listSEY = new List<sValue>();
            listSEZ = new List<sValue>();

            indexInvX = new List<int>[ObjList.Count];
            indexInvY = new List<int>[ObjList.Count];
            indexInvZ = new List<int>[ObjList.Count];

            indexInv = new List<int>[ObjList.Count];
            for (int i = 0; i < indexInv.Length; i++)
            {
                indexInv[i] = new List<int>();
            }
        }
        /// <summary>
        /// Counts how often each index appears in j's three per-axis lists. Each pair is recorded
        /// at most once per axis, so a count of 3 means overlap on all three axes. Cost grows with
        /// the square of Count, because tempArr is scanned and reset for every j.
        /// </summary>
        public void IntegrateXYZ(int Count)
        {
            int[] tempArr = new int[Count];
            int i;
            for (i = 0; i < Count; i++)
                tempArr[i] = 0;
            for (int j = 0; j < Count; j++)
            {
                i = 0;
                for (; i < indexInvX[j].Count; i++)
                    tempArr[indexInvX[j][i]]++;
                i = 0;
                for (; i < indexInvY[j].Count; i++)
                    tempArr[indexInvY[j][i]]++;
                i = 0;
                for (; i < indexInvZ[j].Count; i++)
                    tempArr[indexInvZ[j][i]]++;
                i = 0;
                for (; i < Count; i++)
                {
                    if (tempArr[i] == 3)
                    {
                        indexInv[j].Add(i);
                    }
                }
                i = 0;
                for (; i < Count; i++)
                    tempArr[i] = 0;
            }
        }
        /// <summary>
        /// Walks the sorted endpoints, keeping open intervals in ACTIVE. Example: object 0 on
        /// [-1,1] and object 1 on [0.5,2.5] sort to S0, S1, E0, E1; at S1, ACTIVE holds 0, so 0
        /// goes into listIndex[1]. Each pair is stored once, under the larger index.
        /// </summary>
        public void ExtractOverlapping(List<sValue> list, List<ZD3DObject> ObjList, List<int>[] listIndex)
        {
            List<int> ACTIVE = new List<int>();
            int i = 0;

            for (; i < ObjList.Count; i++)
                listIndex[i] = new List<int>();
            i = 0;
            for (; i < list.Count; i++)
            {
                if (list[i].isS == true)
                {
                    //add si, x's index
                    for (int j = 0; j < ACTIVE.Count; j++)
                    {
                        if (ACTIVE[j] > list[i].index)
                        {
                            listIndex[ACTIVE[j]].Add(list[i].index);
                        }
                        else
                        {
                            listIndex[list[i].index].Add(ACTIVE[j]);
                        }
                    }
                    ACTIVE.Add(list[i].index);
                }
                else
                {
                    ACTIVE.Remove(list[i].index);
                    //remove ei, x(last active)
                }
            }
        }
        public void Clear(int Count)
        {
            for (int i = 0; i < Count; i++)
            {
                indexInv[i].Clear();
            }
        }
    }
}
