/*
 * A list menu cloned from the "SimpleMenu" Resources prefab. Callers set a title, Add item names
 * and Open it. Each SimpleMenuItem calls back OnDecide with its index. mState is 0 while open, 1
 * when decided and -1 when cancelled. Callers poll isEnd, then isDecide or isCancel, then
 * GetIndex.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SimpleMenu : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI        text;
    [SerializeField] private GameObject             item;
    [SerializeField] private VerticalLayoutGroup    list;
    [SerializeField] private Scrollbar              scrollbar;
    [SerializeField] public  ScrollRect             scrollRect;

    /// <summary>
    /// Static cache of the loaded prefab, shared by all menus, so Resources.Load runs only while it
    /// is null.
    /// </summary>
    private static GameObject instance = null;

    private string mTitle = null;

    /// <summary>
    /// Stays -1 until OnDecide records a chosen index.
    /// </summary>
    private int mIndex = -1;
    private int mState = 0;
    private List<GameObject> mItem = new List<GameObject>();

    void Start () {
		
	}
	
	void Update () {
		
	}

    public static SimpleMenu Instantiate()
    {
        if(instance == null){
            instance = Resources.Load ("SimpleMenu") as GameObject;
        }
        GameObject g = GameObject.Instantiate (instance);
        // Null if the prefab has no SimpleMenu component.
        SimpleMenu ret = g.GetComponent<SimpleMenu> ();

        return ret;
    }

    public void Clear()
    {
        // Walks the items from the last one down, since setting the parent to null lowers
        // childCount.
        for (int i = list.transform.childCount - 1; i >= 0; --i) {
            Transform trans = list.transform.GetChild (i);
            // Detaching drops childCount right away, because Destroy only takes effect later.
            // Without this, an Add in the same frame would count the old rows and misnumber new
            // items.
            trans.parent = null;
            GameObject.Destroy (trans.gameObject);
        }

        mItem.Clear ();
    }

    public void SetTitle(string _text){
        text.text = _text;
    }

    public void Add(string itemName)
    {   
        GameObject i = GameObject.Instantiate (item);
        SimpleMenuItem m = i.GetComponent<SimpleMenuItem> ();
        if (m != null) {
            m.menu = this;
            // The index is the child count before parenting, so rows are numbered 0, 1, 2 in Add
            // order and restart at 0 after Clear.
            m.mIndex = list.transform.childCount;
            m.SetText (itemName);
        }
        i.transform.SetParent(list.transform, false);
        mItem.Add (i);
    }

    public bool isEnd()
    {
        // True after OnDecide or OnCancel hides the menu; isDecide and isCancel tell the two
        // apart.
        return !this.isActiveAndEnabled;
    }

    public bool isDecide()
    {
        return mState == 1;
    }

    public bool isCancel()
    {
        return mState == -1;
    }

    public int GetIndex()
    {
        return mIndex;
    }

    public void Open(){
        mState = 0;
        this.SetActive (true);
        scrollbar.value = 1f;
    }

    public void OnDecide(int index)
    {
        // State and index are set before hiding, so a caller that sees isEnd also sees the result.
        mState = 1;
        this.mIndex = index;

        this.SetActive (false);
    }

    public void OnCancel()
    {
        mState = -1;

        this.SetActive (false);
    }

}
