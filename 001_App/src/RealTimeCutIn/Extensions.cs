/*
 * Small shared helpers for the cut-in code: actor visibility, bit-flag tests, transform resets,
 * mapping buddy IDs to actor IDs, log formatting and animator parameter lookups. The helpers keep
 * no state. GetParameterHash and the GetFloat overload work as a pair, where a hash of 0 means no
 * such parameter.
 */
using System;
using App;
using App.ActorCartridge;
using UnityEngine;

namespace RealTimeCutIn
{
    public static class Extensions
    {
        /// <summary>
        /// This only ever activates the GameObject. Passing false leaves the object active and only
        /// clears the visibility of secondaryAnimation, when one is present.
        /// </summary>
        public static void SetVisible(this Actor actor, bool b)
        {
            if (b && !actor.gameObject.activeSelf)
            {
                actor.SetActive(b);
            }

            if (actor.secondaryAnimation)
            {
                actor.secondaryAnimation.isVisible = b;
            }
        }

        public static bool IsSetRtTriggerFlag(this int v, RtTriggerFlag flag)
        {
            // True when any bit of flag is set in v, so a flag with several bits matches on
            // partial overlap. For example, v = 5 with a flag of 4 gives true.
            return ((int)v & (int)flag) != 0;
        }
        
        public static void ResetCoordinate(this Transform self)
        {
            // With a parent, the later local assignments override these world ones, so the result
            // is an identity pose relative to the parent. Without a parent, both sets mean the
            // same thing.
            self.rotation         = Quaternion.identity;
            self.position         = Vector3.zero;
            self.localRotation    = Quaternion.identity;
            self.localScale       = Vector3.one;
            self.localPosition    = Vector3.zero;
        }

        public static void ResetCoordinateLocal(this Transform self)
        {
            self.localRotation    = Quaternion.identity;
            self.localScale       = Vector3.one;
            self.localPosition    = Vector3.zero;
        }
        
        public static DataTableRealTimeCutInActors.ID ToActorID(this DataTableBuddy.ID id)
        {
            switch (id)
            {
                // Only these three buddy IDs have actor slots; any other value maps to NONE.
                case DataTableBuddy.ID.Iyo   : return DataTableRealTimeCutInActors.ID.BUDDY_A;
                case DataTableBuddy.ID.Hagane: return DataTableRealTimeCutInActors.ID.BUDDY_B;
                case DataTableBuddy.ID.Komimi: return DataTableRealTimeCutInActors.ID.BUDDY_C;
                default                      : return DataTableRealTimeCutInActors.ID.NONE;
            }
        }
        
        public static string ToColorCode(this Type type)
        {
            string[] lColorCodes =
            {
                "FF00FF", "E0FFFF", "F08080", "F4A460", "9ACD32", "FF69B4", "D000D0", "FF4500"
            };
            // Shifting a negative hash leaves it negative, so the mask clears the sign bit before
            // the modulo. For example, a hash of 100 becomes 12, and 12 % 8 picks index 4.
            var idx = ((type.GetHashCode() >> 3) & Int32.MaxValue) % lColorCodes.Length;
            return lColorCodes[idx];
        }
        
        public static string FmtLog(
            this   String fmt,
            Type type   = null,
            System.Reflection.MethodBase m = null)
        {
            
            if (type != null && m != null)
                return String.Format("[{0}] {1}.{2}: {3}", Time.frameCount, type.Name, m.Name, fmt);
            else if (type != null)
                return String.Format("[{0}] {1}: {2}", Time.frameCount, type.Name, fmt);
            else if (m != null)
                return String.Format("[{0}] {1}: {2}", Time.frameCount, m.Name, fmt);
            // The frame count always comes first. For example, "[120] Foo.Bar: message" when both
            // a type and a method are given.
            return String.Format("[{0}] {1}", Time.frameCount, fmt);
        }
        
        /// <summary>
        /// キー名に対応するハッシュを取得
        /// </summary>
        public static int GetParameterHash(this AnimatorControllerParameter[] self, string key )
        {
            var param = Array.Find(self, p => p.name == key);
            // Returns 0 when no parameter has that name, and GetFloat reads 0 as "use the
            // default".
            if (param == null) return 0;
            return param.nameHash;
        }
        
        /// <summary>
        /// idから値を取得する.0だった場合デフォルトを返す
        /// </summary>
        public static float GetFloat(this Animator self, int hash, float def )
        {
            if (hash == 0)
                return def;
            
            return self.GetFloat(hash);
        }
    }
}
