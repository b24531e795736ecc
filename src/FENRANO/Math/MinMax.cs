/*
 * Serializable ranges that give a new random value each time Value is read or the struct is
 * converted implicitly.
 */
using System;
using UnityEngine;

namespace FENRANO.Math
{
    [Serializable]
    public struct MinMaxFloat
    {
        public float min;
        public float max;

        public float Value { get { return UnityEngine.Random.Range(min, max); } }

        public static implicit operator float(MinMaxFloat  val)
        {
            return val.Value;
        }
    }


    [Serializable]
    public struct MinMaxInt
    {
        public int min;
        public int max;

        /// <summary>
        /// Unity's int Range excludes its upper bound, so max+1 makes max reachable: min 1 and max
        /// 3 give 1, 2 or 3.
        /// </summary>
        public int Value { get { return UnityEngine.Random.Range(min, max+1); } }

        public static implicit operator int(MinMaxInt val)
        {
            return val.Value;
        }
    }
}
