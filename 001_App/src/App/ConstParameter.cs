/*
 * Stun, fire, ice and electric conditions each share the same reference value, 100, kept as a
 * compile-time constant.
 */
namespace App
{
    public static class ConstParameter
    {
        //相対基準100%値
        public const float kConditionStunPoint = 100.0f;
        public const float kConditionFirePoint = 100.0f;
        public const float kConditionIcePoint = 100.0f;
        public const float kConditionElectricPoint = 100.0f;
    }
}
