/*
 * Declares the Save, Load and Delete operations for persisted data.
 */
namespace Rensaren.Core
{
    public interface ISaveData
    {
        void Save();
        void Load();
        void Delete();
    }
}
