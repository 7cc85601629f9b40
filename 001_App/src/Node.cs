/// <summary>
/// A generic graph node holding a value and a list of neighbour nodes; the list is visible only to
/// subclasses and stays null until one is supplied.
/// </summary>
public class Node<T>
{
    public Node() {}
    public Node(T _value) : this(_value, null) {}

    public Node(T _value, NodeList<T> _neighbors)
    {
        this.m_value = _value;
        this.m_neighbors = _neighbors;
    }

    public T Value
    {
        get { return this.m_value; }
        set { this.m_value = value; }
    }

    protected NodeList<T> Neighbors
    {
        get { return this.m_neighbors; }
        set { this.m_neighbors = value; }
    }


    private T m_value;
    private NodeList<T> m_neighbors = null;
}
