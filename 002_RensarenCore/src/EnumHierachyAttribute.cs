/*
 * Field attribute holding one integer, separatePos; several can stack on one field.
 */
using UnityEngine;

namespace Rensaren.Core
{
	[System.AttributeUsage(System.AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	public class EnumHierachyAttribute : PropertyAttribute
	{
		public int separatePos { set; get; }
	}
}
