/*
 * Helpers for files and folders: recursive delete, single-file and folder copies that skip a
 * missing source and create the destination, cutting one file into numbered chunk files, and
 * clearing the read-only flag. delete_file_system_info and set_path_writeable each deal with
 * read-only entries, the first by resetting all attributes and the second by clearing only the
 * read-only bit. split_file calls set_path_writeable before each chunk so a read-only leftover
 * chunk can be replaced. Failures throw, except inside set_path_writeable, which logs them through
 * Unity's Debug.
 */
using System.IO;

public static class FileHelper
{
    /// <summary>
    /// Largest number of bytes moved by one read in split_file; a chunk bigger than this is filled
    /// over several reads.
    /// </summary>
    private const int SPLIT_FILE_READ_BUFFER_SIZE_BYTES = 4096;

    /// <summary>
    /// Deletes a file, or a folder with everything in it, depth first.
    /// </summary>
    public static void delete_file_system_info(FileSystemInfo file_system_info)
    {
        // Children go first because deleting a folder that still has entries throws.
        if (file_system_info is DirectoryInfo directory_info)
        {
            var files = directory_info.GetFileSystemInfos();
            foreach (var file in files)
            {
                delete_file_system_info(file);
            }
        }

        // Resetting to Normal removes ReadOnly, which would otherwise make Delete throw on that
        // entry.
        file_system_info.Attributes = FileAttributes.Normal;
        file_system_info.Delete();
    }

    /// <summary>
    /// Copies one file into dest_dir, overwriting any file of the same name; a missing source is a
    /// silent no-op, and a null new_name keeps the source's file name.
    /// </summary>
    public static void copy_file(FileInfo src_file, DirectoryInfo dest_dir, string new_name = null)
    {
        // FileSystemInfo caches Exists from when it was built, so Refresh reads the current disk
        // state.
        src_file.Refresh();
        if (!src_file.Exists)
        {
            return;
        }

        dest_dir.Refresh();
        if (!dest_dir.Exists)
        {
            dest_dir.Create();
        }

        File.Copy(src_file.FullName, Path.Combine(dest_dir.FullName, new_name ?? src_file.Name), true);
    }

    /// <summary>
    /// Copies a folder's files and, unless only_copy_files_in_root is set, all of its subfolders,
    /// overwriting existing files and never deleting extra ones in the destination.
    /// </summary>
    public static void copy_directory(DirectoryInfo src_dir, DirectoryInfo dest_dir, bool only_copy_files_in_root = false)
    {
        //Check if the source exists, if it doesn't return
        src_dir.Refresh();
        if (!src_dir.Exists)
        {
            return;
        }

        //Check if the destination exists, if not create it
        dest_dir.Refresh();
        if (!dest_dir.Exists)
        {
            dest_dir.Create();
        }

        //Copy the files in the root and overwrite any that already exist
        var files = src_dir.GetFiles();
        foreach (var file in files)
        {
            File.Copy(file.FullName, Path.Combine(dest_dir.FullName, file.Name), true);
        }

        //If we only want to copy files in the root return
        if (only_copy_files_in_root)
        {
            return;
        }

        //Copy each subdirectory using this function
        var directories = src_dir.GetDirectories();
        foreach (var directory in directories)
        {
            // The flag is not passed down, so every nested level below the root is copied in full.
            copy_directory(directory, new DirectoryInfo(Path.Combine(dest_dir.FullName, directory.Name)));
        }
    }

    /// <summary>
    /// Writes the input into files named output_base_path plus a counter and returns them in order;
    /// with base "data.part" and chunk_size 4096, a 10,000-byte input gives data.part0 and
    /// data.part1 of 4096 bytes each and data.part2 of 1808 bytes.
    /// </summary>
    public static System.Collections.Generic.List<FileInfo> split_file(string input_path, string output_base_path, int chunk_size)
    {
        byte[] buffer = new byte[SPLIT_FILE_READ_BUFFER_SIZE_BYTES];

        var results = new System.Collections.Generic.List<FileInfo>();

        using (Stream input = File.OpenRead(input_path))
        {
            int index = 0;
            // An empty input skips the loop, so no chunk files are made and the list comes back
            // empty.
            while (input.Position < input.Length)
            {
                string output_path = output_base_path + index.ToString();
                // File.Create truncates an existing file, and that step fails if the file is
                // read-only.
                set_path_writeable(output_path);
                using (Stream output = File.Create(output_path))
                {
                    int remaining = chunk_size;
                    while (remaining > 0)
                    {
                        // Never asks for more than the chunk still needs, so a chunk cannot take
                        // bytes meant for the next one.
                        int read = input.Read(buffer, 0, UnityEngine.Mathf.Min(remaining, SPLIT_FILE_READ_BUFFER_SIZE_BYTES));
                        // A read of zero means the input ran out, which leaves the last chunk
                        // shorter than chunk_size.
                        if (read <= 0)
                        {
                            break;
                        }
                        output.Write(buffer, 0, read);
                        remaining -= read;
                    }
                }

                results.Add(new FileInfo(output_path));
                index += 1;
            }
        }

        return results;
    }

    /// <summary>
    /// Clears only the read-only bit on an existing file or folder and keeps its other attributes;
    /// a missing path is ignored and errors are logged, not thrown.
    /// </summary>
    public static void set_path_writeable(string path)
    {
        if (File.Exists(path) || Directory.Exists(path))
        {
            try
            {
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("FileHelper: set_path_writeable: Failed with exception: " + e);
            }
        }
    }
}
