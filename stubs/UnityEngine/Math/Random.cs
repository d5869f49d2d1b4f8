// Stand-in for the Unity engine (headless): Random, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random Rng = new System.Random();

        /// A float in [min, max] (both ends included).
        public static float Range(float min, float max) => min + (max - min) * value;
        /// An int in [min, max) (max excluded); min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : Rng.Next(min, max);

        public static float value => (float)(Rng.Next(0, 0x1000001) / (double)0x1000000);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = Rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(Rng.NextDouble());
                return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
