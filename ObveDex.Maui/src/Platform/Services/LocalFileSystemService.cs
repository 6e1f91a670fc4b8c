/*
 * Maps path segments onto the app's user-profile folder and wraps common System.IO file and folder
 * operations on the resulting paths. Every method except Move and GetStreamFromAssets resolves its
 * segments through GetLocalPath, and SaveFile, WriteText and ReadText create a missing file first.
 * Move takes full paths as given, and GetStreamFromAssets reads from the packaged app assets.
 */
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class LocalFileSystemService : ILocalFileSystemService
    {
        public LocalFileSystemService()
        {
        }

#if ANDROID
        public string LocalStorage { get => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
#else
        public string LocalStorage { get => FileSystem.AppDataDirectory; }
#endif

        public string GetLocalPath(params string[] paths)
        {
            // Inserting the root first gives Path.Combine(root, "docs", "a.pdf") =
            // root/docs/a.pdf; if a later segment is rooted, Combine drops everything before it,
            // so an already-full path passes through unchanged.
            var list = paths.ToList();
            list.Insert(0, LocalStorage);
            return Path.Combine(list.ToArray());
        }

        public string CreateFile(params string[] paths)
        {
            string? filepath = GetLocalPath(paths);

            if (!File.Exists(filepath))
            {
                // File.Create returns an open handle that is closed at once, so later opens of the
                // same file do not collide with it.
                var file = File.Create(filepath);
                file.Close();
            }
            return filepath;
        }

        public string CreateFolder(params string[] paths)
        {
            string? folderPath = GetLocalPath(paths);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        public FileStream GetFileStream(params string[] paths)
        {
            string? filepath = GetLocalPath(paths);

            if (!File.Exists(filepath))
            {
                filepath = CreateFile(paths);
            }

            // The stream opens the file with its contents kept; the caller owns it and must
            // dispose it.
            return File.Open(filepath, FileMode.Open);
        }

        public IEnumerable<string> GetFiles(params string[] paths)
        {
            string? directoryPath = GetLocalPath(paths);

            if (Directory.Exists(directoryPath))
            {
                return Directory.EnumerateFiles(directoryPath);
            }
            // A missing directory yields an empty list rather than an exception.
            return new List<string>();
        }

        public bool Delete(params string[] paths)
        {
            string? path = GetLocalPath(paths);
            if (Directory.Exists(path))
            {
                // Deletes recursively, including all contained files and subfolders; the method
                // reports true whether or not anything existed.
                Directory.Delete(path, true);
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return true;
        }

        public bool Exists(params string[] paths)
        {
            string? path = GetLocalPath(paths);

            if (Directory.Exists(path))
            {
                return true;
            }

            if (File.Exists(path))
            {
                return true;
            }

            return false;
        }

        public bool Move(string sourcePath, string destinationPath)
        {
            if (Directory.Exists(sourcePath))
            {
                Directory.Move(sourcePath, destinationPath);
                return true;
            }

            if (File.Exists(sourcePath))
            {
                File.Move(sourcePath, destinationPath);
                return true;
            }

            return false;
        }

        public byte[] ReadFile(params string[] paths)
        {
            return File.ReadAllBytes(GetLocalPath(paths));
        }

        public string SaveFile(byte[] data, params string[] paths)
        {
            string? path = GetLocalPath(paths);

            // path is already full here; Exists combines it with the root again, which
            // Path.Combine leaves unchanged because the path is rooted.
            if (!Exists(path))
            {
                path = CreateFile(paths);
            }

            File.WriteAllBytes(path, data);

            return path;
        }

        public string WriteText(string text, bool append, params string[] paths)
        {
            string? path = GetLocalPath(paths);

            if (!Exists(path))
            {
                path = CreateFile(paths);
            }


            if (append)
            {
                File.AppendAllText(path, text);
            }
            else
            {
                File.WriteAllText(path, text);
            }

            return path;
        }

        public string ReadText(params string[] paths)
        {
            string? path = GetLocalPath(paths);

            if (!Exists(path))
            {
                // A missing file is created empty, so reading it returns empty text instead of
                // throwing.
                path = CreateFile(paths);
            }
            return File.ReadAllText(path);
        }

        public Stream GetStreamFromAssets(string path)
        {
#if ANDROID
            var data = Android.App.Application.Context.Assets;
            return data.Open(path);
#else
            return FileSystem.OpenAppPackageFileAsync(path).GetAwaiter().GetResult();
#endif
        }
    }
}
