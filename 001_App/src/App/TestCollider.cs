/*
 * Logs a fixed message for each trigger enter, stay and exit on this object's collider;
 * RensarenCollider declares nothing of its own.
 */
using UnityEngine;

namespace App
{
public class RensarenCollider : Collider
{
}

public class TestCollider : MonoBehaviour 
{
	void Start () 
	{
		
	}

	void Update () 
	{
		
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("OnTriggerEnter");
    }

    void OnTriggerStay(Collider other)
    {
        Debug.Log("OnTriggerStay");
    }

    void OnTriggerExit(Collider other)
    {
        Debug.Log("OnTriggerExit");
    }
}
}
