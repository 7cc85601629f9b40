/*
 * Marker component that only stores a section number, -1 until set, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rensaren.GameFrame;

namespace App
{
    /// <summary>
    /// 実機でリストに登録する. modelに割り当てる.
    /// </summary>
    [AddComponentMenu("App/Launcher/Cartridge/SectionArea")]
    internal class SectionArea : GameFrameBehaviour
    {
        [SerializeField,Header("セクション番号")]
        public int      sectionNo = -1;
    }
}
