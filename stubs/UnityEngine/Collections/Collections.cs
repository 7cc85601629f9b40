// Stand-in for Unity.Collections (NativeArray in unmanaged memory, Allocator, the job-safety attributes),
// Unity.Collections.LowLevel.Unsafe (UnsafeUtility.AsRef, GetUnsafePtr) and Unity.Jobs (IJobParallelFor, JobHandle, JobsUtility):
// a scheduled job runs, on the calling thread, when its handle is completed.
using System;
using System.Runtime.InteropServices;
using Unity.Jobs;
using SysUnsafe = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)] public sealed class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }

    // Elements live in zeroed unmanaged memory until Dispose; copies of the struct share it.
    public unsafe struct NativeArray<T> : IDisposable where T : struct
    {
        internal void* m_Buffer;
        internal int m_Length;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            var bytes = (long)length * SysUnsafe.SizeOf<T>();
            m_Buffer = (void*)Marshal.AllocHGlobal((IntPtr)Math.Max(bytes, 1));
            SysUnsafe.InitBlock(m_Buffer, 0, (uint)bytes);
            m_Length = length;
        }

        public bool IsCreated => m_Buffer != null;
        public int Length => m_Length;
        public T this[int index]
        {
            get { Check(index); return SysUnsafe.Read<T>((byte*)m_Buffer + (long)index * SysUnsafe.SizeOf<T>()); }
            set { Check(index); SysUnsafe.Write((byte*)m_Buffer + (long)index * SysUnsafe.SizeOf<T>(), value); }
        }
        void Check(int index)
        {
            if (m_Buffer == null) throw new ObjectDisposedException("The NativeArray has been deallocated");
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + m_Length + "' Length.");
        }

        public void Dispose()
        {
            if (m_Buffer != null) Marshal.FreeHGlobal((IntPtr)m_Buffer);
            m_Buffer = null; m_Length = 0;
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        public static ref T AsRef<T>(void* ptr) where T : struct => ref SysUnsafe.AsRef<T>(ptr);
    }

    public static unsafe class NativeArrayUnsafeUtility
    {
        public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct => nativeArray.m_Buffer;
    }
}

namespace Unity.Jobs.LowLevel.Unsafe
{
    public static class JobsUtility
    {
        // The worker threads a batch is split for (jobs run on the calling thread here; the count only sizes the batches).
        public static int JobWorkerMaximumCount => Math.Max(1, Environment.ProcessorCount - 1);
    }
}

namespace Unity.Jobs
{
    public interface IJobParallelFor { void Execute(int index); }

    // Holds the work of a scheduled job; Complete runs it once (after the job it depends on).
    public struct JobHandle
    {
        sealed class Work { public Action run; public JobHandle dependsOn; public bool done; }
        readonly Work m_work;
        JobHandle(Work w) { m_work = w; }
        internal static JobHandle Schedule(Action run, JobHandle dependsOn) => new JobHandle(new Work { run = run, dependsOn = dependsOn });

        public void Complete()
        {
            if (m_work == null || m_work.done) return;
            m_work.done = true;
            m_work.dependsOn.Complete();
            m_work.run();
        }
        // The stand-in has no worker threads to wake.
        public static void ScheduleBatchedJobs() { }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
            => JobHandle.Schedule(() => { for (int i = 0; i < arrayLength; i++) jobData.Execute(i); }, dependsOn);
    }
}
