/*
 * One menu row; SimpleMenu.Add sets menu and mIndex, and OnDecide passes that index back to the
 * menu.
 */
using TMPro;
using UnityEngine;

public class SimpleMenuItem : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI text;

    [HideInInspector]
    public SimpleMenu menu;

    [HideInInspector]
    public int mIndex = -1;

    void Start () {
		
	}
	
	void Update () {
		
	}

    public void OnDecide()
    {
        // Throws if the row was not created through SimpleMenu.Add, since menu is then null.
        menu.OnDecide (mIndex);
    }

    public void SetText(string _text)
    {
        text.text = _text;
    }

}
