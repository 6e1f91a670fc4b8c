/*
 * Dialog contract: a titled list built from DialogItem values that yields a string, and a checkbox
 * dialog yielding a bool.
 */
using System.Threading.Tasks;
using ObveDex.Core.Models;

namespace ObveDex.Core;
public interface IDialogService
{
    Task<string> ShowSimpleDialog(string title, DialogItem[] items, bool cancelable);
    Task<bool> ShowCheckboxDialog(string title, string content);
}
