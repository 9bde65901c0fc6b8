/*
 * Filesystem helpers around System.IO: create and delete with existence checks, a recursive
 * directory copy, and filtered, optionally sorted listings. Every listing method ends in
 * GetSuitableFrom, which keeps the paths that pass a predicate. The extension and name filters
 * build that predicate from case-insensitive matches.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PrinoNo.CoreLib.Utils.DotnetOnlyBased
{
    public static class PathsUtil
    {
        public static void CreateDirectoryIfNotExist(string path)
        {
            if (!Directory.Exists(path)) 
                Directory.CreateDirectory(path);
        }
        
        public static void DeleteFileIfExist(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        
        public static void DeleteDirectoryIfExist(string path)
        {
            // Passing true deletes the directory together with all its contents.
            if (Directory.Exists(path)) 
                Directory.Delete(path, true);
        }
        
        public static void CopyDirectory(string sourcePath, string destinationPath, bool deleteDestinationBefore = true)
        {
            // When deleteDestinationBefore is false, existing files are overwritten by File.Copy,
            // and files that are absent from the source stay in place.
            if (deleteDestinationBefore)
                DeleteDirectoryIfExist(destinationPath);
             
            // Now Create all of the directories
            var directories = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
            var files = Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories);
         
            CreateDirectoryIfNotExist(destinationPath);
            // Each destination path comes from replacing sourcePath inside a found path, so
            // src/a/b.txt becomes dst/a/b.txt. Directories are created before any file is copied,
            // so every target folder for File.Copy already exists.
            Array.ForEach(directories, d => { CreateDirectoryIfNotExist(d.Replace(sourcePath, destinationPath)); });

            Array.ForEach(files, f => { File.Copy(f, f.Replace(sourcePath, destinationPath), true); });
        }

        public static List<string> GetFilesWithExtensions(string path, SearchOption searchOption, bool toSort, params string[] extensions)
        {
            return GetSuitableFiles(path, searchOption, toSort, f => HasAnyOfExtensions(f, extensions));
        }
        
        public static List<string> GetDirectoriesWithNames(string path, SearchOption searchOption, bool toSort, params string[] names)
        {
            return GetSuitableDirectories(path, searchOption, toSort, d => HasAnyOfNames(d, names));
        }
        
        public static List<string> GetSuitableFiles(string path, SearchOption searchOption, bool toSort, Predicate<string> isSuitable)
        {
            return GetSuitableFrom(Directory.GetFiles(path, "*", searchOption), toSort, isSuitable);
        }

        public static List<string> GetSuitableDirectories(string path, SearchOption searchOption, bool toSort, Predicate<string> isSuitable)
        {
            return GetSuitableFrom(Directory.GetDirectories(path, "*", searchOption), toSort, isSuitable);
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, so extensions must be passed as ".png" and not
        /// "png". A path with no extension yields an empty string.
        /// </summary>
        public static bool HasAnyOfExtensions(string path, params string[] extensions)
        {
            var extWithDot = Path.GetExtension(path) ?? string.Empty;
            
            return Array.Exists(extensions, e => e.Equals(extWithDot, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// For a directory path, the name is its last segment, e.g. "Assets/Textures" gives
        /// "Textures".
        /// </summary>
        public static bool HasAnyOfNames(string path, params string[] names)
        {
            var name = Path.GetFileName(path) ?? string.Empty;

            return Array.Exists(names, e => e.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static List<string> GetSuitableFrom(string[] paths, bool toSort, Predicate<string> isSuitable)
        {
            var result = new List<string>(Array.FindAll(paths, isSuitable));

            // List.Sort without a comparer uses the default string comparison, which is
            // culture-sensitive.
            if (toSort) 
                result.Sort();

            return result;
        }
    }
}
