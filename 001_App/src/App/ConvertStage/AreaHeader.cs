/*
 * Inspector-set area name and skip-inactive flag, exposed read-only for the area conversion code.
 */
using Rensaren.GameFrame;
using UnityEngine;

namespace App.ConvertStage
{
	public class AreaHeader : GameFrameBehaviour
	{
		public string AreaName => areaName;
		[SerializeField]
		private string areaName;

		public bool IsSkipInactive => skipInactive;
		[SerializeField]
		private bool skipInactive;
	}
}
