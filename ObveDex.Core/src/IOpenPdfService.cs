/*
 * PDF viewing contract; one call opens any number of paths either in-app or through an app
 * chooser.
 */
using System.Threading.Tasks;

namespace ObveDex.Core;
public enum PDFOpenContext
{
    InApp,
    ChooseApp
}
public interface IOpenPdfService
{
    Task View(PDFOpenContext context, params string[] paths);
}
