/*
 * Keeps objects in one linked list per enum value. The nodes come from a stack filled once in the
 * constructor, so no node is allocated afterwards. Alloc moves a node from the stack into a list,
 * and Remove gives it back. Lend and Return take a node out of a list and put it into one without
 * touching the stack, so Lend on one key followed by Return on another moves the node between
 * lists.
 */
using System.Collections.Generic;
using System;

namespace Rensaren.Core
{
    /// <summary>
    /// プール管理された双方向リスト
    /// </summary>
    public class PoolList<UListKey, TClass> where UListKey : Enum
                                       where TClass : class
    {
        public PoolList(int nAllocWork)
        {
            //------------------------------ init list
            var listKeys = Enum.GetValues(typeof(UListKey));

            this.m_dictionary   = new Dictionary<UListKey, LinkedList<TClass>>(listKeys.Length);
            this.m_nodeStackPool= new Stack<LinkedListNode<TClass>>(nAllocWork);

            foreach (UListKey key in listKeys)
            {
                this.m_dictionary.Add(key, new LinkedList<TClass>());
            }
            // The pool never grows: once nAllocWork nodes have been allocated with none removed,
            // Stack.Pop in Alloc throws InvalidOperationException.
            for (int i = 0; i < nAllocWork; i++)
            {
                var node = new LinkedListNode<TClass>(default(TClass));
                m_nodeStackPool.Push(node);
            }
        }

        /// <summary>
        /// ノードを確保し、登録リストに加え、値を代入する
        /// </summary>
        public LinkedListNode<TClass>   Alloc(UListKey registerKey, TClass value)
        {
            var node    = m_nodeStackPool.Pop();
            node.Value  = value;
            m_dictionary[registerKey].AddLast(node);
            return node;
        }

        /// <summary>
        /// 登録リストからの削除
        /// ノードの初期化とスタックへのプッシュを行う
        /// </summary>

        public void Remove(UListKey registerKey, LinkedListNode<TClass> node)
        {
            // The node must belong to the list for registerKey; LinkedList.Remove throws
            // InvalidOperationException for a node from another list.
            m_dictionary[registerKey].Remove(node);
            // Clearing the value stops the pooled node from keeping the object alive.
            node.Value  = default(TClass);
            m_nodeStackPool.Push(node);
        }

        /// <summary>
        /// ノードの返却
        /// プールには戻さない
        /// </summary>
        public void Return(UListKey registerKey, LinkedListNode<TClass> node)
        {
            // AddLast throws InvalidOperationException if the node still belongs to a list, so
            // Return needs a node that Lend took out first.
            m_dictionary[registerKey].AddLast(node);
        }

        /// <summary>
        /// プールから取得
        /// </summary>
        public void Lend(UListKey registerKey, LinkedListNode<TClass> node)
        {
            m_dictionary[registerKey].Remove(node);
        }

        /// <summary>
        /// リストの取得
        /// </summary>
        public LinkedList<TClass>   List(UListKey Key)
        {
            LinkedList<TClass>  list;
            if(m_dictionary.TryGetValue(Key, out list))
            {
                return list;
            }
            // Reached only for a value outside the enum's declared members, since every declared
            // member gets a list.
            return null;
        }

        /// <summary>
        /// リストコレクションを返す
        /// </summary>
        public Dictionary<UListKey, LinkedList<TClass>>.KeyCollection   dictionaryKeys
        {
            get
            {
                return m_dictionary.Keys;
            }
        }


        /// <summary>
        /// プールに残っているノードの数
        /// </summary>
        public int restNodeCount
        {
            // restNodeCount and stackCount read the same count.
            get
            {
                return this.m_nodeStackPool.Count;
            }
        }

        /// <summary>
        /// ノードのスタックの数
        /// </summary>
        public int stackCount
        {
            get
            {
                return this.m_nodeStackPool.Count;
            }
        }

        private Dictionary<UListKey, LinkedList<TClass>>      m_dictionary;
        private Stack<LinkedListNode<TClass>>                 m_nodeStackPool;
    }
}
