/*
 * Formatted gauge wrapper over a UXSlicedFilledGaugeImage required on this GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(UXSlicedFilledGaugeImage))]
public class UXFormattedSlicedFilledGaugeImage : UXFormattedGauge<UXSlicedFilledGaugeImage>
{
}
