/*
 * Opens a stored file in another app. The file's bytes are read through the local file system
 * service and copied into the app's external files directory. The copy is exposed through a
 * FileProvider content URI and passed to a chooser intent that grants read permission. The MIME
 * type comes from the file extension, and if no app can take the intent a long toast is shown
 * instead.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using Android.Webkit;
using Android.Net;
using Java.IO;
using Android.Widget;
using ObveDex.Core;
using AndroidX.Core.Content;

namespace ObveDex.Droid
{
	public class OpenPdfService_Droid : IOpenPdfService
	{
		readonly ILocalFileSystemService localFileSystemService;

        public OpenPdfService_Droid(ILocalFileSystemService localFileSystemService)
		{
			this.localFileSystemService = localFileSystemService;
		}

		public async Task View(PDFOpenContext context, params string[] paths)
		{
            var localPath = localFileSystemService.GetLocalPath(paths);
			// The extension is lower-cased before the MIME lookup, so a name ending in .PDF maps
			// the same way as .pdf.
			var extension = MimeTypeMap.GetFileExtensionFromUrl(localPath);
			var mimeTypeFromExtension = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
            var fileName = Path.GetFileName(localPath);
            
			// Only the file name is kept, so the copy overwrites any earlier file with the same
			// name in the external files directory.
			var documentsPath = (Application.Context.GetExternalFilesDir("")).Path + "/" + fileName;
			var data = localFileSystemService.ReadFile(localPath);

            System.IO.File.WriteAllBytes(documentsPath, data);

            var file = new Java.IO.File(documentsPath);
			// The authority is the package name plus ".fileprovider", and it has to match a
			// provider declared for this package or GetUriForFile throws.
			var uri = FileProvider.GetUriForFile(Application.Context, Application.Context.ApplicationContext.PackageName + ".fileprovider", file);

			var intent = new Intent();
			intent.SetAction(Intent.ActionView);
			intent.SetDataAndType(uri, mimeTypeFromExtension);
			// GrantReadUriPermission lets the receiving app read the content URI, and NewTask is
			// required because the activity is started from the application context.
			intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);

			Intent newIntent = null;
			newIntent = Intent.CreateChooser(intent, "Välj app");

			newIntent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);

			// Starting fails when no installed app handles the MIME type; that case shows a toast
			// rather than throwing.
			try
			{
				Application.Context.StartActivity(newIntent);
			}
			catch (Exception e)
			{
				e.Print();
                Android.Widget.Toast.MakeText(Application.Context, "Saknar app på enheten som kan öppna filtypen", Android.Widget.ToastLength.Long).Show();
			}
		}
	}
}
