/*
 * Empty generic ScriptableObject base class; its type parameter adds no behavior.
 */
using UnityEngine;

namespace Rensaren.Core
{
    public class ScriptableObjectBase<TClass> : ScriptableObject where TClass : ScriptableObject
    {
    }
}
