/*
 * Tags a GameObject with an inspector-chosen replace type; isObject and isEffect each test one
 * value, and TYPE_NONE matches neither.
 */
using Rensaren.GameFrame;
using UnityEngine;

namespace App.ConvertStage
{

	public class ReplaceObject : GameFrameBehaviour
	{
		public enum ReplaceType
		{
			TYPE_NONE,
			TYPE_OBJECT,
			TYPE_EFFECT
		}

		[SerializeField]
		private ReplaceType type;

		public bool isObject => type == ReplaceType.TYPE_OBJECT;
		public bool isEffect => type == ReplaceType.TYPE_EFFECT;

		/// <summary>
		/// Typeを取得する
		/// </summary>
		/// <returns></returns>
		public ReplaceType GetObjectType() => type;

	}
}
