// Stand-in for Unity's Burst package (Unity.Burst): the attribute only marks code for the Burst compiler; here the code runs as plain C#.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class BurstCompileAttribute : Attribute { }
}
