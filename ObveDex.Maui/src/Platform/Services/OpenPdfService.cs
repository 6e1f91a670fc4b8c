/*
 * Opens a stored file in another app: it copies the file from local storage into the app's
 * external files folder, exposes the copy through a FileProvider content URI and starts a system
 * chooser for apps that handle its MIME type.
 */
#if ANDROID
using Android.App;
using Android.Content;
using Android.Net;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using File = Java.IO.File;
#endif
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class OpenPdfService : IOpenPdfService
    {
        private readonly ILocalFileSystemService localFileSystemService;

        public OpenPdfService(ILocalFileSystemService localFileSystemService)
        {
            this.localFileSystemService = localFileSystemService;
        }

        public async Task View(PDFOpenContext context, params string[] paths)
        {
            string path = localFileSystemService.GetLocalPath(paths);
#if ANDROID

            string extension = MimeTypeMap.GetFileExtensionFromUrl(path);
            // The type comes from the extension alone; for example "bill.PDF" is lowered to "pdf",
            // which maps to application/pdf.
            string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
            string fileName = Path.GetFileName(path);
            // A file of the same name in the external folder is overwritten on each call.
            var externalPath = Android.App.Application.Context.GetExternalFilesDir("").Path + "/" + fileName;
            var data = localFileSystemService.ReadFile(path);
            System.IO.File.WriteAllBytes(externalPath, data);

            // GetUriForFile throws if no provider is registered for this authority or the folder
            // is not covered by it, and this call sits outside the try.
            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.ApplicationContext.PackageName + ".fileprovider", new File(externalPath));

            Intent intent = new Intent();
            intent.SetAction(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // NewTask is needed because the activity starts from the application context; the
            // grant lets the chosen app read the URI.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);

            Intent chooserIntent = Intent.CreateChooser(intent, "Välj app");
            chooserIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);

            try
            {
                Android.App.Application.Context.StartActivity(chooserIntent);
            }
            catch (Exception ex)
            {
                ex.Print();
                Toast.MakeText(Android.App.Application.Context, "Saknar app på enheten som kan öppna filtypen", ToastLength.Long).Show();
            }
#else
            await Launcher.Default.OpenAsync(new OpenFileRequest("Välj app", new ReadOnlyFile(path)));
#endif
        }
    }
}
