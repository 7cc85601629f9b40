/*
 * Collects a GameObject and all of its descendants into one list, depth first, with the root first
 * and each child placed before its own children.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GetAllObjects {
        public static List<GameObject> GetAllObjectList(this GameObject rootObj)
        {
            List<GameObject> list = new List<GameObject>();
            list.Add(rootObj);
            GetChildren(rootObj, ref list);
            return list;
        }

        public static void GetChildren(GameObject rootObj, ref List<GameObject> list)
        {
            // GetComponentInChildren checks the object itself first, and every GameObject has a
            // Transform, so this is the root's own Transform; iterating it yields the direct
            // children.
            Transform childrens = rootObj.GetComponentInChildren<Transform>();
            if (childrens.childCount == 0) return;
            foreach (Transform children in childrens)
            {
                list.Add(children.gameObject);
                GetChildren(children.gameObject, ref list);
            }
        }
}
