/*
 * Keeps up to kListMax StepMaterial entries in a linked list whose first entry is the current one.
 * Its nodes come from a pool filled once by Initialize, so registering or removing an entry
 * allocates no new nodes. Register takes a node from the pool and puts it at the front of the
 * list. Remove and AllRemove detach nodes from the list and push them back onto the pool.
 */
using System.Collections.Generic;

namespace App.ActorCartridge
{
    /// <summary>
    ///  StepMaterialを管理するリスト
    /// </summary>
    public class StepMaterialList
    {
        /// <summary>
        /// Detached nodes waiting for reuse; the stack count plus the list count stays equal to
        /// kListMax.
        /// </summary>
        private Stack<LinkedListNode<StepMaterial>> m_stack;      // 未使用ノードを格納しておくスタック
        private LinkedList<StepMaterial> m_list;
        public static readonly int kListMax = 8;                  // 登録できるStepMaterialの最大数

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public StepMaterialList()
        {
            Initialize();
        }

        /// <summary>
        ///  初期化
        /// </summary>
        public void Initialize()
        {
            m_stack = new Stack<LinkedListNode<StepMaterial>>(kListMax);
            m_list  = new LinkedList<StepMaterial>();

            for ( int i=0; i<kListMax; i++)
            {
                // Nodes are created here only, so the list can never hold more than kListMax
                // entries.
                m_stack.Push( new LinkedListNode<StepMaterial>(null));
            }
        }

        /// <summary>
        ///  現在のStepMaterial取得.リスト数が0の場合nullが返ります
        /// </summary>
        public StepMaterial currentStepMaterial{ get { if (0 == m_list.Count) return null; return m_list.First.Value;}}

        /// <summary>
        ///  全てのStepMaterialをリストから外す.
        /// </summary>
        public void AllRemove()
        {
            for ( LinkedListNode<StepMaterial> node=m_list.First; null!=node; node=node.Next)
            {
                // Push leaves node.Next unchanged, so the loop can keep walking; the Clear that
                // follows detaches every node so AddFirst can take it again.
                m_stack.Push( node);
            }
            m_list.Clear();
        }

        /// <summary>
        ///  StepMaterialをリストに登録.
        /// </summary>
        public void Register(StepMaterial stepMaterial)
        {
            // 制限数以上登録しようとした場合は何もしない
            if ( null == m_stack || null == m_list) return;
            // An empty pool means kListMax entries are registered; further calls are silently
            // ignored.
            if ( 0 >= m_stack.Count) return;

            // 既にリスト中に登録されているStepMaterialの場合は何もしない
            for ( LinkedListNode<StepMaterial> node=m_list.First; null!=node; node=node.Next)
            {
                // A duplicate keeps its current position and is not moved to the front.
                if ( node.Value == stepMaterial) return;
            }

            LinkedListNode<StepMaterial> n = m_stack.Pop();
            n.Value = stepMaterial;
            // For example, registering A then B makes B current; removing B makes A current again.
            m_list.AddFirst(n);
        }

        /// <summary>
        ///  指定したStepMaterialをリストより削除する
        /// </summary>
        public void Remove(StepMaterial stepMaterial)
        {
            for ( LinkedListNode<StepMaterial> node=m_list.First; null!=node; node=node.Next)
            {
                if ( node.Value == stepMaterial ) 
                { 
                    m_list.Remove( node);
                    // The pooled node drops its reference, so it no longer refers to the removed
                    // material.
                    node.Value = null;
                    m_stack.Push( node); 
                    return;
                }
            }
        }
    }
}
