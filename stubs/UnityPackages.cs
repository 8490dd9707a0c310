// Small working replacements for the Unity packages that the scripts use (Collections, Jobs,
// Burst, Mathematics), which no registry serves: only the members that are called.
using System;
using System.Threading.Tasks;

namespace Unity.Collections
{
    public enum Allocator
    {
        Persistent
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    // Copies of the struct share one array, so a job's writes are seen by the caller.
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] buffer;

        public NativeArray(T[] array, Allocator allocator)
        {
            buffer = (T[])array.Clone();
        }

        public int Length => buffer.Length;

        public T this[int index]
        {
            get => buffer[index];
            set => buffer[index] = value;
        }

        public T[] ToArray() => (T[])buffer.Clone();

        public void Dispose() => buffer = null;
    }
}

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        internal Task task;

        public void Complete() => task?.Wait();
    }

    public static class IJobParallelForExtensions
    {
        // Runs Execute for every index on worker threads; JobHandle.Complete waits for them.
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
        {
            return new JobHandle { task = Task.Run(() => Parallel.For(0, arrayLength, i => jobData.Execute(i))) };
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class BurstCompileAttribute : Attribute
    {
    }
}

namespace Unity.Mathematics
{
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class math
    {
        public static float2 float2(float x, float y) => new float2(x, y);
    }

    public static class noise
    {
        private const float Skew = 0.36602540f; // (sqrt(3) - 1) / 2
        private const float Unskew = 0.21132487f; // (3 - sqrt(3)) / 6
        private const float Scale = 98f; // brings the largest sum, about 0.71, near 1

        // 2D simplex noise: the sum of the three corners of the skewed triangle around v, about -1 to 1.
        public static float snoise(float2 v)
        {
            float s = (v.x + v.y) * Skew;
            int i = (int)MathF.Floor(v.x + s);
            int j = (int)MathF.Floor(v.y + s);
            float t = (i + j) * Unskew;
            float x0 = v.x - (i - t);
            float y0 = v.y - (j - t);
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;
            return Scale * (Corner(i, j, x0, y0)
                + Corner(i + i1, j + j1, x0 - i1 + Unskew, y0 - j1 + Unskew)
                + Corner(i + 1, j + 1, x0 - 1 + 2 * Unskew, y0 - 1 + 2 * Unskew));
        }

        // A corner's falloff times the dot of its offset with a hashed unit gradient of 8 directions.
        private static float Corner(int i, int j, float x, float y)
        {
            float falloff = 0.5f - x * x - y * y;
            if (falloff <= 0)
            {
                return 0;
            }
            uint h = (uint)(i * 374761393 + j * 668265263);
            h = (h ^ (h >> 13)) * 1274126177;
            float angle = ((h ^ (h >> 16)) & 7) * (MathF.PI / 4);
            falloff *= falloff;
            return falloff * falloff * (MathF.Cos(angle) * x + MathF.Sin(angle) * y);
        }
    }
}
