/// <summary>
/// Wraps an optional root CellTreeNode, which can be set only through the constructor.
/// </summary>
public class CellTree
{
    public CellTree()
    {

    }

    public CellTree(CellTreeNode root) {
        RootNode = root;
    }

    public CellTreeNode RootNode { get; private set; }  
}
