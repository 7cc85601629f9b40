/*
 * Holds a root TreeNode and walks it depth-first through TreeNode's static traversal, passing each
 * node and its depth; an empty tree does nothing.
 */
using System;
using System.Collections.Generic;

public class NodeTree<T>
{
    #region public
    public NodeTree(TreeNode<T> _root = null)
    {
        this.m_root = _root;
    }

    public TreeNode<T> Root
    {
        get { return this.m_root; }
        set { this.m_root = value; }
    }

    public virtual void Clear()
    {
        this.m_root = null;
    }

    public void TraverseTree(Action<TreeNode<T>, int> _action)
    {
        if (null == this.m_root)
        {
            return;
        }
        TreeNode<T>.TraverseSubTreeRecursive(this.m_root, _action);
    }

    public void TraverseTree(ref bool _bCancel, Action<TreeNode<T>, int> _action)
    {
        if (null == this.m_root)
        {
            return;
        }
        TreeNode<T>.TraverseSubTreeRecursive(ref _bCancel, this.m_root, _action);
    }

    /// <summary>
    /// Returns the first match in pre-order, compared with the default equality comparer, or null
    /// when nothing matches or the tree is empty.
    /// </summary>
    public TreeNode<T> FindNode(T _tSearchValue)
    {
        TreeNode<T> treeNode = null;
        var bCancel = false; // ref 用
        // The lambda captures bCancel, so it lives in the closure, and the ref passed here points
        // at that same storage; setting it inside the lambda stops the walk.
        TraverseTree(ref bCancel, (_node, _nTreeDepth) =>
        {
            if (!EqualityComparer<T>.Default.Equals(_tSearchValue, _node.Value))
            {
                return;
            }
            bCancel = true;
            treeNode = _node;
        });
        return treeNode;
    }

    #endregion
        
        
    #region protected 
        
    private TreeNode<T> m_root = null;
        
    #endregion
}
