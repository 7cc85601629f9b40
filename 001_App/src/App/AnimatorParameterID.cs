/*
 * Named integer ids in groups: aim weights for body, head and eyes, per-direction aim limits for
 * body and head, T and R pairs for hips, arms and legs, four layer weights, seven material values,
 * a voice entry, four difference entries and X, Y, Z action entries. Every value is explicit,
 * unordered and often negative, so treat a member only as an identity, never as a range or index.
 */
namespace App
{
    /// <summary>
    /// 注意：Animatorで使用するパラメータ名
    /// </summary>
    public enum AnimatorParameterID
    {
        /// <summary>
        /// NONE has its own nonzero value and no member is 0, so default(AnimatorParameterID) is
        /// not NONE.
        /// </summary>
        NONE	= 1225125243,
        AIM_WEIGHT_BODY        = 199485982,
        AIM_WEIGHT_HEAD        = 2008553264,
        AIM_WEIGHT_EYES        = 2001851706,
        AIM_LIMIT_BODY_XU      = -29300535,
        AIM_LIMIT_BODY_XD      = -1796159429,
        AIM_LIMIT_BODY_YL      = -2093977272,
        AIM_LIMIT_BODY_YR      = 2034191403,
        AIM_LIMIT_HEAD_XU      = -1858562861,
        AIM_LIMIT_HEAD_XD      = -74927071,
        AIM_LIMIT_HEAD_YL      = -330822318,
        AIM_LIMIT_HEAD_YR      = 373764145,
        REALTIMEIK_HIPS_T      = 2131471749,
        REALTIMEIK_HIPS_R      = -1771566928,
        REALTIMEIK_L_ARM_T     = -450635609,
        REALTIMEIK_L_ARM_R     = 205553042,
        REALTIMEIK_R_ARM_T     = -759021772,
        REALTIMEIK_R_ARM_R     = 1000446465,
        REALTIMEIK_L_LEG_T     = -571803930,
        REALTIMEIK_L_LEG_R     = 881415123,
        REALTIMEIK_R_LEG_T     = -368373387,
        REALTIMEIK_R_LEG_R     = 57193536,
        LAYER_WEIGHT_EYES      = 718320931,
        LAYER_WEIGHT_MOUTH     = 625201429,
        LAYER_WEIGHT_BODY1     = 502143134,
        LAYER_WEIGHT_BODY2     = -2065217244,
        MATERIAL_VALUE_01      = -813638554,
        MATERIAL_VALUE_02      = 1451855324,
        MATERIAL_VALUE_03      = 563002698,
        MATERIAL_VALUE_04      = -1075173143,
        MATERIAL_VALUE_05      = -923985793,
        MATERIAL_VALUE_06      = 1373915589,
        MATERIAL_VALUE_07      = 652441939,
        VOICE                  = -402958277,
        DIFFERENCE_01          = 952009241,
        DIFFERENCE_02          = -1581788253,
        DIFFERENCE_03          = -693050571,
        DIFFERENCE_04          = 1221883542,
        ACTION_X               = -2057450955,
        ACTION_Y               = -228918621,
        ACTION_Z               = 1800645401,

    }
}
