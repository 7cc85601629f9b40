/*
 * Start and Stop modes at 100 and 101; Object here means UnityEngine.Object.
 */
using UnityEngine;

namespace App
{
    public enum LayoutParameterExecuteMode
    {
        Start = 100,
        Stop = 101,
    }

    public interface ILayoutParameter
    {
        void WriteLayoutParameter(Object srcObject);
    }
}
