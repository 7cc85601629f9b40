/*
 * Formatted gauge wrapper over a UXGaugeImage required on this GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(UXGaugeImage))]
public class UXFormattedGaugeImage : UXFormattedGauge<UXGaugeImage>
{
}
