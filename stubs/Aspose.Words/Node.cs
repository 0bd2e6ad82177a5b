// Stand-in for Aspose.Words (a paid library that can't be had): the node tree of a document
// (Document > Section > Body > Paragraph/Table > Run/Shape, Table > Row > Cell > Paragraph).
namespace Aspose.Words
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// This stub's enum lists nine node types only, while Aspose.Words defines many more, such as
    /// comments, footnotes and header-footer nodes.
    /// </summary>
    public enum NodeType
    {
        Document,
        Section,
        Body,
        Paragraph,
        Table,
        Row,
        Cell,
        Run,
        Shape
    }

    public abstract class Node
    {
        readonly Document _document;

        internal Node(Document document)
        {
            _document = document ?? (Document)this;
        }

        public Document Document
        {
            get { return _document; }
        }

        public abstract NodeType NodeType { get; }

        public CompositeNode ParentNode { get; internal set; }

        internal abstract Node Clone(bool isCloneChildren, Document document);
    }

    public abstract class CompositeNode : Node, IEnumerable<Node>
    {
        readonly List<Node> _children = new List<Node>();

        internal CompositeNode(Document document)
            : base(document)
        {
        }

        public bool HasChildNodes
        {
            get { return _children.Count > 0; }
        }

        internal List<Node> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The index-th node of the given type among the children, or among all descendants in document order when isDeep.
        /// </summary>
        public Node GetChild(NodeType nodeType, int index, bool isDeep)
        {
            int found = 0;
            foreach (Node node in isDeep ? Descendants() : _children)
            {
                // A negative index never matches here, so GetChild returns null, unlike
                // Aspose.Words, which counts a negative index back from the last matching node.
                if (node.NodeType == nodeType && found++ == index)
                    return node;
            }
            return null;
        }

        public Node InsertAfter(Node newChild, Node refChild)
        {
            return Insert(newChild, refChild == null ? 0 : IndexOfChild(refChild) + 1);
        }

        internal Node InsertBefore(Node newChild, Node refChild)
        {
            return Insert(newChild, refChild == null ? _children.Count : IndexOfChild(refChild));
        }

        internal Node AppendChild(Node newChild)
        {
            return Insert(newChild, _children.Count);
        }

        internal void RemoveChild(Node child)
        {
            if (_children.Remove(child))
                child.ParentNode = null;
        }

        internal IEnumerable<Node> Descendants()
        {
            foreach (Node child in _children.ToArray())
            {
                yield return child;
                var composite = child as CompositeNode;
                if (composite != null)
                {
                    foreach (Node node in composite.Descendants())
                        yield return node;
                }
            }
        }

        internal T CloneChildrenInto<T>(T copy, bool isCloneChildren, Document document) where T : CompositeNode
        {
            if (isCloneChildren)
            {
                foreach (Node child in _children)
                    copy.AppendChild(child.Clone(true, document));
            }
            return copy;
        }

        int IndexOfChild(Node refChild)
        {
            int index = _children.IndexOf(refChild);
            if (index < 0)
                throw new ArgumentException("The reference node is not a child of this node.");
            return index;
        }

        Node Insert(Node newChild, int index)
        {
            if (newChild.Document != Document)
                throw new ArgumentException("The node belongs to another document; import it first.");
            if (newChild.ParentNode != null)
            {
                if (newChild.ParentNode == this && _children.IndexOf(newChild) < index)
                    index--;
                newChild.ParentNode.RemoveChild(newChild);
            }
            _children.Insert(index, newChild);
            newChild.ParentNode = this;
            return newChild;
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return ((IEnumerable<Node>)_children.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
