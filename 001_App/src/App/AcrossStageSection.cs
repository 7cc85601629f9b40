/*
 * Holds, for one stage section, its own number, the numbers of sections needed nearby and the
 * numbers to load ahead. The component attaches one such parameter to a scene object, and IsEqual
 * compares two parameters field by field, including the order of the arrays.
 */
using UnityEngine;
using Rensaren.GameFrame;

namespace App
{
    [System.Serializable]
    public class AcrossStageSectionParameter
    {
        [SerializeField,Header("セクション番号")]
        public int sectNo;

        [SerializeField,Header("近辺で読み込む必要のあるステージセクション番号群")]
        public int[] nearSectsNo = new int[0];

        [SerializeField,Header("先読みロードステージセクション番号群")]
        public int[] asyncLoadSectsNo = new int[0];

        /// <summary>
        /// Two parameters match only when the section numbers, both array lengths and every element
        /// at the same index agree. The same numbers in a different order count as different. param
        /// must not be null.
        /// </summary>
        public bool IsEqual( AcrossStageSectionParameter param )
        {
            if( sectNo != param.sectNo )
            { return false; }

            if( nearSectsNo.Length != param.nearSectsNo.Length
            ||  asyncLoadSectsNo.Length != param.asyncLoadSectsNo.Length
            )
            {
                return false;
            }

            for( int i = 0; i < nearSectsNo.Length; ++i )
            {
                if( nearSectsNo[ i ] != param.nearSectsNo[ i ] )
                {   return false;   }
            }

            for( int i = 0; i < asyncLoadSectsNo.Length; ++i )
            {
                if( asyncLoadSectsNo[ i ] != param.asyncLoadSectsNo[ i ] )
                {   return false;   }
            }

            return true;
        }
    }

    /// <summary>
    /// StageGraphで選定されるステージセクション.
    /// </summary>
    [AddComponentMenu("App/ForStage/AcrossStageSection")]
    public class AcrossStageSection : GameFrameBehaviour
    {
        [SerializeField]
        public AcrossStageSectionParameter param;

        private void Reset()
        {
            // Replaces param with a new instance whose arrays are empty, so any earlier values are
            // dropped.
            param   = new AcrossStageSectionParameter();
        }
    }
}
