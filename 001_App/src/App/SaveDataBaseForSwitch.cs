/*
 * Save-data subclass whose `Save` simply defers to the base implementation.
 */
namespace App
{
    using Rensaren.Core;

    public class SaveDataBaseForSwitch : SaveDataBase
    {
        public SaveDataBaseForSwitch() : base("")
        {
        }

        public override void Save()
        {
            base.Save();
        }
    }
}
