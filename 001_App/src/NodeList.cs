/*
 * Node collection that can be pre-filled with null slots to be set by index, and searched in order
 * for the first node whose value Equals a given value, or null.
 */
using System.Collections.ObjectModel;

public class NodeList<T> : Collection<Node<T>>
{
    public NodeList() 
    {
            
    }

    public NodeList(int _nInitialSize)
    {
        for (int nIdx = 0; nIdx < _nInitialSize; nIdx++)
        {
            Items.Add(null);
        }
    }

    public Node<T> FindByValue(T _tValue)
    {
        foreach (Node<T> node in Items)
        {
            if (node.Value.Equals(_tValue))
            {
                return node;
            }
        }

        return null;
    }
}
