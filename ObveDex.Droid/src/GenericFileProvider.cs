/*
 * Subclasses the AndroidX FileProvider and adds no members of its own.
 */
using AndroidX.Core.Content;

namespace ObveDex.Droid
{
    public class GenericFileProvider : FileProvider
    {
    }
}
