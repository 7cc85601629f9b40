/*
 * Empty abstract base that Singleton types derive from, with no members.
 */
namespace Rensaren.Core
{
    public abstract class SingletonBase
    {
    }
}
