namespace Rebex.IO.FileSystem
{
	// Types named only in signatures of interfaces that nothing in this library implements or calls.
	public class NodeContentParameters { }
	public class NodeTimeInfo { }
	public enum NodeType { All }
}
