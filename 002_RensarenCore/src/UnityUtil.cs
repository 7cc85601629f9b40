/*
 * Extension helpers for floats, GameObjects and path strings, plus a serializable body-shape
 * struct. The float helpers apply drag and remap values, either linearly or piecewise. The
 * GameObject helpers toggle activity and renderers, search the transform tree by name or
 * component, and get or add components. BodyInformation works out capsule reference points from a
 * base position and an up vector.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rensaren.Core
{
	public static class FloatExtensions
	{
		public static float  ExApplyDrag(this float v,float drag,float deltaTime)
		{		
			// Divides v·drag by (1 - drag·deltaTime) and subtracts the result from v. With v 10,
			// drag 0.1 and deltaTime 0.02 this gives 10 - 1/0.998 ≈ 8.998.
			return v - v * drag / (1f - drag * deltaTime);
		}

        public static float ExRemap(this float t, float t0, float t1, float map0, float map1)
        {
            // Linear and not clamped: t 5 mapped from 0..10 onto 100..200 gives 150, and t 20
            // gives 300.
            return (t - t0) / (t1 - t0) * (map1 - map0) + map0;
        }

        /// <summary>
        /// arrayA holds ascending breakpoints and arrayB the matching outputs; the result is linear
        /// between neighbouring pairs.
        /// </summary>
        public static float ExArrayRemap(this float t, float[] arrayA, float[] arrayB)
        {
            int index = 1;
            for (; index < arrayA.Length; index++)
            {
                // For A {0,10,20}, B {0,1,4} and t 15, index 2 matches with n 10 and nb 0.5,
                // giving Lerp(1,4,0.5) = 2.5. A t below arrayA[0] is clamped to arrayB[0].
                if (t <= arrayA[index])
                {
                    float n = arrayA[index] - arrayA[index - 1];
                    float nb = Mathf.Clamp01((t - arrayA[index - 1]) / n);
                    return Mathf.Lerp(arrayB[index - 1], arrayB[index], nb);
                }
            }
            // Reached when t is past the last breakpoint or arrayA has one element; index then
            // equals arrayA.Length, so this is the output for the last breakpoint.
            return arrayB[index - 1];
        }
	}

	public static class  GameObjectExtension
	{
		public static void ExSetActive(this GameObject _go,bool _bActive)
		{
			if(_go.activeSelf != _bActive)
			{
				_go.SetActive(_bActive);
			}
		}

		public static void ExSetVisible(this GameObject _go,bool _bVisible,bool _inChild = false)
		{
            if (_inChild)
			{
				// GetComponentsInChildren includes _go's own renderer but skips inactive objects
				// by default.
				var renderers = _go.GetComponentsInChildren<Renderer>();
				foreach (var r in renderers)
				{
					r.enabled = _bVisible;
				}

			 }
			else
			{
				Renderer r = _go.GetComponent<Renderer>();
				r.enabled = _bVisible;
			}
		}

		/// <summary>
		/// Searches direct children only and returns the first match by name, or null.
		/// </summary>
		public static GameObject ExFindChild(this GameObject _go,string _name)
		{
			for(int i = 0; i < _go.transform.childCount;i++)
			{
				Transform t = _go.transform.GetChild(i);
				if(t.name == _name)
				{
					return t.gameObject;
				}
			}
			return null;
		}

        public static List<GameObject> ExFindChildren(this GameObject _go, string _name)
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < _go.transform.childCount; i++)
            {
                Transform t = _go.transform.GetChild(i);
                // A name of "*" or null matches every direct child.
                if (t.name == _name || _name == "*" || _name == null)
                {
                    list.Add(t.gameObject);
                }
            }
            return list;
        }

        /// <summary>
        /// Walks all descendants depth-first, parent before children, leaving out _go. The same
        /// list is passed down the recursion, so passing in a list appends to it.
        /// </summary>
        public static List<GameObject> ExFindChildrenDepth(this GameObject _go, string _name, List<GameObject> list = null)
        {
            if (list == null)
            {
                list = new List<GameObject>();
            }
            for (int i = 0; i < _go.transform.childCount; i++)
            {
                Transform t = _go.transform.GetChild(i);
                if (t.name == _name || _name == "*" || _name == null)
                {
                    list.Add(t.gameObject);
                }
                t.gameObject.ExFindChildrenDepth(_name, list);
            }
            return list;
        }

        public static List<GameObject> ExFindChildrenDepthComponent<TComponent>(this GameObject _go, List<GameObject> list = null)where TComponent : MonoBehaviour
        {
            if (list == null)
            {
                list = new List<GameObject>();
            }
            for (int i = 0; i < _go.transform.childCount; i++)
            {
                Transform t = _go.transform.GetChild(i);
                // Adds every descendant that carries a TComponent, in the same order as
                // ExFindChildrenDepth.
                if(t.GetComponent<TComponent>()  != null)
                {
                    list.Add(t.gameObject);
                }
                t.gameObject.ExFindChildrenDepthComponent<TComponent>(list);
            }
            return list;
        }
             

        /// <summary>
        /// Unlike the other searches, this tests _go itself first; the first hit wins.
        /// </summary>
        public static GameObject ExFindChildDepth(this GameObject _go, string _name)
		{
			if(_go.name == _name)
			{
				return _go;
			}
			for(int i = 0; i < _go.transform.childCount;i++)
			{
				Transform t = _go.transform.GetChild(i);
				GameObject go = ExFindChildDepth(t.gameObject,_name);
				if(go != null)
				{
					return go;
				}
			}
			return null;
		}


		public static T ExSafeAddComponent<T>(this GameObject _go)where T : Component
		{
			// Returns the existing component when there is one, so each call adds at most one T.
			T	belongSystem   = _go.GetComponent<T>();


			if(belongSystem  == null)
			{
				belongSystem  = _go.AddComponent<T>();
			}
			return belongSystem;
		}
		
		public static void ExFindComponentDepth<T>(this GameObject go,List<T> list) where T : Component
		{
			if(list == null)
			{
				list = new List<T>();
			}
			// Adds go's own components before recursing, appending to the caller's list in
			// depth-first order.
			list.AddRange(go.GetComponents<T>());		
			for (int i = 0; i < go.transform.childCount;i++)
			{
				go.transform.GetChild(i).gameObject.ExFindComponentDepth<T>(list);
			}
		}
		
		public static bool ExHasComponent<T>(this GameObject _go)where T : Component
		{
			T component = _go.GetComponent<T>();
			return null != component;
		}
	}


	public static class  StringExtensions
	{
		public static string ExWithoutFileName(this string str)
		{
			return ExWithoutLastDirectory(str);
		}
		public static string ExWithoutLastDirectory(this string str)
		{
			// Keeps everything up to and including the last '/'. "a/b/c.txt" gives "a/b/", and a
			// string with no '/' gives "" because LastIndexOf returns -1.
			return str.Substring(0,str.LastIndexOf("/")+1);
		}
	}

    [System.Serializable]
    public struct BodyInformation
    {
        public const float kDefaultHeight = 1.6f;
        public const float kDefaultRadius = 0.25f;
        public const float kDefaultMass = 50f;
        public const float kSkinWidth = 0.01f;

        public enum BodyType
        {
            Capsule,
            Sphere,
        }

        [SerializeField]
        [Header("ボディータイプ")]
        public BodyType bodyType;

        [SerializeField]
        [Header("身長")]
        public float height;
        [Header("横幅幅(半径)")]
        [SerializeField]
        public float radius;


        [Header("スケール(トランスフォームが1でない場合は設定倍数を設定)")]
        [SerializeField]
        public float scale;

        [Header("質量")]
        [SerializeField]
        public float mass;

        [Header("バディAの運搬Yオフセット")]
        [SerializeField]
        public float buddyAActionYOffset;

        [Header("バディCの持ち上げYオフセット")]
        [SerializeField]
        public float buddyCActionYOffset;

        [Header("バディC持ち上げ可能アイコン表示Yオフセット")]
        [SerializeField]
        public float buddyCActionGuidYOffset;

        public static BodyInformation defaultCapsule
        {
            get
            {
                // Fields not set here, such as buddyAActionYOffset, keep their zero default.
                return new BodyInformation
                {
                    bodyType = BodyType.Capsule,
                    height = kDefaultHeight,
                    radius = kDefaultRadius,
                    mass = kDefaultMass,
                    scale = 1.0f,
                    buddyCActionYOffset = 0f,
                };
            }
        }
        /// <summary>
        /// A sphere uses height 0, so Center returns position itself and TopCenter lies radius
        /// below it.
        /// </summary>
        public static BodyInformation defaultSphere
        {
            get
            {
                return new BodyInformation
                {
                    bodyType = BodyType.Sphere,
                    height = 0f,
                    radius = kDefaultRadius,
                    mass = kDefaultMass,
                    scale = 1.0f,
                    buddyCActionYOffset = 0f,
                };
            }
        }

        /// <summary>
        /// current is a copy, so the caller's value is unchanged. Only height, radius, mass and
        /// scale blend; bodyType and the buddy offsets come from current.
        /// </summary>
        public static BodyInformation Lerp(BodyInformation current, BodyInformation target, float t)
        {
            current.height = Mathf.Lerp(current.height, target.height, t);
            current.radius = Mathf.Lerp(current.radius, target.radius, t);
            current.mass = Mathf.Lerp(current.mass, target.mass, t);
            current.scale = Mathf.Lerp(current.scale, target.scale, t);
            return current;
        }
        public float skinRadius
        {
            get
            {
                return radius - kSkinWidth;
            }
        }

		/// <summary>
		/// Points are measured from position along up, which is not normalized and not scaled. With
		/// height 1.6 and radius 0.25: Center 0.8, Top 1.59, Bottom 0.01, TopCenter 1.35,
		/// BottomCenter 0.25.
		/// </summary>
		public Vector3	Center(Vector3 position, Vector3 up)
		{
			return position + up * height / 2.0f;
		}

		public Vector3	Top(Vector3 position, Vector3 up)
		{
			return position + up * (height - kSkinWidth);
		}

		public Vector3   Bottom(Vector3 position, Vector3 up)
		{
			return position + up * (kSkinWidth);
		}

		public Vector3 TopCenter(Vector3 position, Vector3 up)
		{
			return position + up * (height - radius);
		}

		public Vector3 OffsettedBottomCenter(Vector3 position, Vector3 up, float stepOffset)
		{
			return position + up * (radius + stepOffset);
		}

		public Vector3	BottomCenter(Vector3 position, Vector3 up)
		{
			return position + up * (radius);
		}

	}
}
