namespace DorlaVia.Utils
{
    public static class MathHelper
    {
        /// <summary>
        /// Clamps a value into 0..1.
        /// </summary>
        public static float Saturate(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }
    }
}
