// Stand-in for the Unity engine: Random (UnityEngine.Random), random numbers and colors.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        static float Value()
        {
            lock (rng)
                return (float)rng.NextDouble();
        }

        // Both ends inclusive (as far as float rounding goes).
        public static float Range(float min, float max)
        {
            return min + (max - min) * Value();
        }

        // min inclusive, max exclusive; returns min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            lock (rng)
                return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }

        // Value in 0..1, alpha 1.
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, Value());
            float s = Mathf.Lerp(saturationMin, saturationMax, Value());
            float v = Value();
            return Color.HSVToRGB(h, s, v);
        }
    }
}
