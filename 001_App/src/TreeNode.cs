/*
 * A tree node built on Node: Neighbors holds the children, and a separate list holds the parents,
 * the first being the main parent, so a node may sit under several parents. The constructor builds
 * child nodes from raw values, each with this node as its main parent. Static pre-order traversal
 * hands each node and its depth to a callback and stops once a shared cancel flag is set.
 * CalcSumChildBranchCount uses that traversal to count the leaves below a node.
 */
using System;
using UnityEngine;

public class TreeNode<T> : Node<T>
{
	#region public

	public TreeNode(T _data, T[] _children = null, TreeNode<T> _parent = null)
    {
        this.Value = _data;
        this.SetChildren(_children);
        if (null != _parent)
        {
            this.MainParent = _parent;
        }
    }

    public NodeList<T> Parents
    {
        get { return this.m_parents; }
        protected set { this.m_parents = value; }
    }

    /// <summary>
    /// 主たる親ノード
    /// 複数親の場合は
    ///    AddParent で2番目以降を追加する
    /// </summary>
    public TreeNode<T> MainParent
    {
        get
        {
            // not null
            if (null == this.m_parents)
            {
                return null;
            }
            // not empty
            if (0 == this.m_parents.Count) 
            {
                return null;
            }
            return (TreeNode<T>) this.m_parents[0];
        }
        private set
        {
            // Replaces the whole parent list with a one-slot list, so setting it drops any parents
            // added before.
            this.Parents = new NodeList<T>(1);
            this.Parents[0] = value;
        }
    }

    /// <summary>
    /// 持ってるか
    /// </summary>
    private bool HasMainParent
    {
        get
        {
            // not null
            if (null == this.m_parents)
            {
                return false;
            }
            // not empty
            if (0 == this.m_parents.Count) 
            {
                return false;
            }
            // Also false when slot 0 holds null.
            return null != this.m_parents[0];
        }
    }

    public void AddParent(TreeNode<T> _parent)
    {
        // The first parent becomes the main parent, and later ones are appended once each. This
        // links upward only: the parent's child list is unchanged, so pair it with AddExtantChild.
        if(!this.HasMainParent)
        {
            this.MainParent = _parent;
        }
        else
        {
            // 既にいる？
            if(this.m_parents.Contains(_parent))
            {
                // OK
                return;
            }
            // 追加
            this.m_parents.Add(_parent);
        }
    }

    /// <summary>
    /// 親の何番目にいるか
    /// MainParent friendly
    /// </summary>
    public int SiblingIndex
    {
        get
        {
            // Position among the main parent's children, matched by reference. It is 0 with no
            // main parent, and 0 after logging when that parent does not list this node, e.g. one
            // linked only by AddParent.
            var mainParent = this.MainParent;
            if (null == mainParent)
            {
                return 0;
            }

            for (var i = 0; i < mainParent.ChildCount; ++i)
            {
                if (this == mainParent.GetChild(i))
                {
                    return i;
                }
            }

            Debug.LogError(string.Format("Sibling integrity failure: {0}!", this.Value));
            return 0;
        }
    }

    /// <summary>
    /// 子ノードを取得
    /// </summary>
    public TreeNode<T> GetChild(int _nIdx)
    {
        // NG(null)
        if (null == this.Neighbors)
        {
            return null;
        }
        // NG(-)
        if (0 > _nIdx)
        {
            return null;
        }
        // NG(overflow)
        if (_nIdx >= this.Neighbors.Count)
        {
            return null;
        }
        // return
        return (TreeNode<T>) this.Neighbors[_nIdx];
    }

    /// <summary>
    /// 子ノードを持ってる
    /// </summary>
    public bool HasChildren
    {
        // Checks only that the list exists; SetChildren with a null or empty array sets it to
        // null.
        get { return null != this.Neighbors; }
    }

    /// <summary>
    /// 子ノードの数
    /// </summary>
    public int ChildCount
    {
        get { return null == this.Neighbors ? 0 : this.Neighbors.Count; }
    }
    #endregion
		
    #region Protected
    /// <summary>
    /// Replaces all children with new nodes made from the values, each having this node as its main
    /// parent.
    /// </summary>
    public void SetChildren(T[] _children)
    {
        //-create children first
        var bNoData = null == _children || 0 == _children.Length;
        // Pre-filled with nulls so each slot can be assigned by index below.
        NodeList<T> tChildren = bNoData ? null : new NodeList<T>(_children.Length);
        if (!bNoData)
        {
            for (int nIdx = 0; nIdx < _children.Length; nIdx++)
            {
                tChildren[nIdx] = new TreeNode<T>(_children[nIdx], null, this);
            }
        }

        this.Neighbors = tChildren;
    }

    /// <summary>
    /// 追加
    /// </summary>
    public void AddExtantChild(TreeNode<T> _extantNode)
    {
        // Appends an existing node as the last child unless it is already present; the child's
        // parent list is not updated here.
        if (null == this.Neighbors)
        {
            this.Neighbors = new NodeList<T>();
        }
        else
        {
            // いるならスルー
            if (this.Neighbors.Contains(_extantNode))
            {
                return;
            }
        }

        // 追加
        this.Neighbors.Add(_extantNode);
    }

    /// <summary>
    /// Traverse start from _node
    /// </summary>
    public static void TraverseSubTreeRecursive(TreeNode<T> _node, Action<TreeNode<T>, int> _action, int _nTreeDepth = 0)
    {
        // This overload uses its own local flag, so its callers cannot stop the walk early.
        var bCancel = false;
        TraverseSubTreeRecursive(ref bCancel, _node, _action, _nTreeDepth);
    }

    public static void TraverseSubTreeRecursive(ref bool _bCancel, TreeNode<T> _node, Action<TreeNode<T>, int> _action, int _nTreeDepth = 0)
    {
        if (null != _action)
        {
            // The callback runs before the cancel check, so a callback that sets the flag still
            // sees its own node, but that node's children are skipped.
            _action.Invoke(_node, _nTreeDepth);
        }

        if (_bCancel) {
            return;
        }

        if (!_node.HasChildren) {
            return;
        }

        var nChildCount = _node.ChildCount;
        var nNextTreeDepth = _nTreeDepth + 1;
        // The flag is rechecked per child, so a cancel anywhere below stops the remaining siblings
        // and, through the ref, each ancestor's loop.
        for (var nIdx = 0; nIdx < nChildCount && !_bCancel; nIdx++) {
            TreeNode<T>.TraverseSubTreeRecursive(ref _bCancel, _node.GetChild(nIdx), _action, nNextTreeDepth);
        }
    }

    public int CalcSumChildBranchCount()
    {
        // Starts at 1 and adds n−1 for each node with n > 1 children, which gives the leaf count;
        // e.g. a root with 3 children, one of them with 2 children, gives 1+2+1 = 4.
        var nChildWidth = 1;
        TraverseSubTreeRecursive(this, (_node, _nTreeDepth) =>
        {
            var nBranches = _node.ChildCount;
            if (1 < nBranches)
            {
                nChildWidth += (nBranches - 1);
            }
        });
        return nChildWidth;
    }
    #endregion
		
    #region Privates
    private NodeList<T> m_parents = null;

    #endregion
}
