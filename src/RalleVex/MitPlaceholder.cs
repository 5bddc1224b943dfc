/*
 * Declares an empty class with no members or behavior.
 */
namespace RalleVex
{
    public class MitPlaceholder
    {
    }
}
