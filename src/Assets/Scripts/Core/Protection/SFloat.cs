/*
 * Holds a float as its value plus a random offset in −1000..1000, so the stored field differs from
 * the number it stands for, and Value adds or removes the offset. The arithmetic operators unwrap
 * both sides, compute on plain floats and wrap the result in a new SFloat with a fresh offset.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Protection
{
    public struct SFloat
    {
        private float offset;
        private float value;

        public SFloat(float value = 0f)
        {
            this.offset = UnityEngine.Random.Range(-1000f, 1000f);
            // For example, value 5 with offset 300 stores 305, and Value returns 305 − 300 = 5.
            this.value = value + offset;
        }

        public float Value
        {
            get
            {
                return value - offset;
            }

            set
            {
                // Keeps the existing offset.
                this.value = value + offset;
            }
        }

        /// <summary>
        /// Zeroes both fields, so Value then reads 0, the same as a default SFloat.
        /// </summary>
        public void Dispose()
        {
            this.offset = 0f;
            this.value = 0f;
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public static SFloat operator +(SFloat f1, SFloat f2)
        {
            return new SFloat(f1.Value + f2.Value);
        }

        public static SFloat operator -(SFloat f1, SFloat f2)
        {
            return new SFloat(f1.Value - f2.Value);
        }

        public static SFloat operator *(SFloat f1, SFloat f2)
        {
            return new SFloat(f1.Value * f2.Value);
        }

        public static SFloat operator /(SFloat f1, SFloat f2)
        {
            return new SFloat(f1.Value / f2.Value);
        }

        public static SFloat operator +(SFloat f1, float f2)
        {
            return new SFloat(f1.Value + f2);
        }

        public static SFloat operator -(SFloat f1, float f2)
        {
            return new SFloat(f1.Value - f2);
        }

        public static SFloat operator *(SFloat f1, float f2)
        {
            return new SFloat(f1.Value * f2);
        }

        public static SFloat operator /(SFloat f1, float f2)
        {
            return new SFloat(f1.Value / f2);
        }
    }
}
