/*
 * Contract for the app's local files: path segments are resolved under LocalStorage, with file and
 * folder operations on the resulting paths and a reader for the packaged app assets.
 */
namespace ObveDex.Core;

public interface ILocalFileSystemService
{
    string LocalStorage { get; }

    string GetLocalPath(params string[] paths);

    string CreateFile(params string[] paths);

    string CreateFolder(params string[] paths);

    FileStream GetFileStream(params string[] paths);

    IEnumerable<string> GetFiles(params string[] paths);

    bool Delete(params string[] paths);

    bool Exists(params string[] paths);

    bool Move(string sourcePath, string destinationPath);

    byte[] ReadFile(params string[] paths);

    string SaveFile(byte[] data, params string[] paths);

    string WriteText(string text, bool append, params string[] paths);

    string ReadText(params string[] paths);

    Stream GetStreamFromAssets(string path);
}
