/*
 * Five int-backed movement choices from zero: wait, left, right, forward, back.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using Unity.Burst;
using App.UI;
using UnityEngine.AI;

namespace App.AIEnemy.Utility
{
	internal enum DirectionType : int
	{
		Wait, 
		Left,
		Right,
		Forward,
		Back,
	};
}
