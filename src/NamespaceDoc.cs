/*
 * Declares an empty, member-less NamespaceDoc class in Shell.NET.Grep.
 */
namespace Shell.NET.Grep
{

	class NamespaceDoc
	{
	}
}
