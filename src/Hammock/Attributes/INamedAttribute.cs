/*
 * Gives attributes a common read-only Name that other code can read.
 */
namespace Hammock.Attributes
{
    internal interface INamedAttribute
    {
        string Name { get; }
    }
}
