/*
 * Carries one call's settings; its non-blank values override the client's.
 */
namespace Hammock
{
    public class RestRequest : RestBase
    {
    }
}
