/*
 * Keeps a serialized list of a scene's inactive objects and, on Awake, destroys them along with
 * its own GameObject. ListupInactiveObject rebuilds the list from the scene given to SetScene, and
 * SetActiveObject switches every listed object on or off.
 */
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.ConvertStage
{
	public class AreaInactiveObjectList : GameFrameBehaviour
	{
		[InspectorReadOnly, SerializeField]
		List<GameObject> inactiveObjects = new List<GameObject>();

		[InspectorReadOnly, SerializeField]
		Scene scene;
		public void SetScene(Scene _scene) => scene = _scene;

		private void Awake()
			=> DeleteObject();

		/// <summary>
		/// 非アクティブのオブジェクトを探す
		/// </summary>
		public void ListupInactiveObject()
		{
			// Cleared first so a repeated call replaces the list instead of appending to it.
			inactiveObjects.Clear();
			foreach (var root in scene.GetRootGameObjects())
			{
				foreach (var _obj in GetAllObjects.GetAllObjectList(root.gameObject))
				{
					// Only objects whose own active flag is off are kept; a child flagged active
					// under an inactive parent is not listed.
					if (_obj.activeSelf == false)
						inactiveObjects.Add(_obj);
				}
			}
		}
		public void DeleteObject()
		{
			foreach (var obj in inactiveObjects)
			{
				// Entries already destroyed compare equal to null in Unity and are skipped.
				if (obj == null) continue;
				try
				{
					Debug.Log(obj.name + "を削除しました");
					Destroy(obj);
				}
				catch (MissingReferenceException)
				{

				}

			}
			inactiveObjects.Clear();
			Destroy(this.gameObject);
		}

		public void SetActiveObject(bool _sw)
		{
			foreach (var obj in inactiveObjects)
			{
				if (obj == null) continue;
				try
				{
					obj.SetActive(_sw);
				}
				catch (MissingReferenceException)
				{

				}
			}
		}

	}
}
