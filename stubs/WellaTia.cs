// Stand-in for the namespace WellaTia, which ten game files import and never use.
namespace WellaTia
{
	// Placeholder: a namespace exists for `using WellaTia;` only if it declares a type.
	internal static class Placeholder { }
}
