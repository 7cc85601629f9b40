/*
 * Static helpers for creating, cloning and searching components in the Unity scene hierarchy. The
 * creation helpers make one new GameObject per component, and the search helpers differ in how
 * deep they look and whether they include inactive objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ComponentUtils
{
    /// <summary>
    /// Index 0 is the source itself and the rest are clones under the same parent; for example, a
    /// count of 3 gives the source plus two new copies, and a count of 0 gives an empty array.
    /// </summary>
    public static T[] CloneToHierarchySet<T>(T _cSource, int _nSetCount) where T : Component
    {
        T[] tSetArray = new T[_nSetCount];
        for (int nSetIdx = 0; nSetIdx < _nSetCount; nSetIdx++)
        {
            if (0 == nSetIdx)
            {
                tSetArray[nSetIdx] = _cSource;
            }
            else
            {
                tSetArray[nSetIdx] = GameObject.Instantiate(_cSource, _cSource.transform.parent);
            }
        }

        return tSetArray;
    }

    public static T CreateComponentOwner<T>() where T : Component
    {
        GameObject cOwnerObject = new GameObject("ComponentOwner");
        T cComponent = cOwnerObject.AddComponent<T>();
        // Renames the object after the component's runtime type so it can be told apart in the
        // hierarchy.
        cOwnerObject.name = cComponent.GetType().Name;
        return cComponent;
    }

    public static T CreatePersistentComponentOwner<T>() where T : Component
    {
        T cComponent = CreateComponentOwner<T>();

        GameObject.DontDestroyOnLoad(cComponent.gameObject);

        return cComponent;
    }

    public static T[] GetComponentsInChildrenFirstDepthOnly<T>(this Component _root) where T : Component
    {
        Transform rootTransform = _root.transform;

        // Inactive children are not returned; the root's own component fails the parent check
        // below, so only direct children are kept.
        T[] allComponentArray = _root.GetComponentsInChildren<T>();
        List<T> firstDepthComponentList = new List<T>(allComponentArray.Length);
        for (int n = 0; n < allComponentArray.Length; n++)
        {
            if (allComponentArray[n].transform.parent == rootTransform)
            {
                firstDepthComponentList.Add(allComponentArray[n]);
            }
        }
        return firstDepthComponentList.ToArray();
    }

    public static List<T> FindObjectsOfInterfaceTypeAll<T>()
    {
        List<T> foundObjectList = new List<T>();

        Scene activeScene = SceneManager.GetActiveScene();
        var rootObjects = activeScene.GetRootGameObjects();
        foreach (var rootObject in rootObjects)
        {
            // Searches only the roots of the active scene and skips inactive objects.
            var children = rootObject.GetComponentsInChildren<T>();
            foreach (var child in children)
            {
                foundObjectList.Add(child);
            }
        }

        return foundObjectList;
    }

    public static T GetComponentInParentInactiveSafe<T>(this Component _root) where T : Component
    {
        // Includes inactive objects; element 0 is the nearest match, starting from this
        // component's own GameObject.
        var parentComponentArray = _root.GetComponentsInParent<T>(true);
        if (null != parentComponentArray && 0 < parentComponentArray.Length)
        {
            return parentComponentArray[0];
        }
        else
        {
            return null;
        }
    }
}
