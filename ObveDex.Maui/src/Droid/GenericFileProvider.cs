/*
 * Subclasses the MAUI storage FileProvider with no added behaviour, giving a distinct provider
 * type.
 */
using Microsoft.Maui.Storage;
using Android.Content;
using AndroidX.Core.Content;

namespace ObveDex.Maui.Droid
{
    public class GenericFileProvider : Microsoft.Maui.Storage.FileProvider
    {
        public GenericFileProvider()
        {
        }
    }
}
