namespace Ixneren.Tools.Sys
{
	using System;
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// Contain helper the functions for manipulation with an file IO and the Path
	/// </summary>
	public class IOService
	{
		/// <summary>
		/// Helper for evaluates the relative path
		/// </summary>
		/// <param name="mainDirPath">Root directory</param>
		/// <param name="absoluteFilePath">Input path</param>
		/// <returns>Target absolute path</returns>
		public static string EvaluateRelativePath( string mainDirPath, string absoluteFilePath )
		{
			// By default the result may climb above mainDirPath with "..".
			return EvaluateRelativePath( mainDirPath, absoluteFilePath, true );
		}

		/// <summary>
		/// Helper for evaluates the relative path
		/// </summary>
		/// <param name="mainDirPath">Root Directory</param>
		/// <param name="absoluteFilePath">Input path</param>
		/// <param name="goUpMainDir">Is can go up from main dir</param>
		/// <returns>Target absolute path</returns>
		public static string EvaluateRelativePath( string mainDirPath, string absoluteFilePath, bool goUpMainDir )
        {
            // Leading and trailing separators are trimmed before splitting. Only
            // Path.DirectorySeparatorChar splits, so a path written with the alternate separator
            // stays one segment.
            string[] parts1 = mainDirPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            string[] parts2 = absoluteFilePath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

            int maxBasePathLength = 0;

            for (int i = 0; i < Math.Min(parts1.Length, parts2.Length); i++)
            {
                // Segments are compared ignoring case. Example: main C:\App\Data and file
                // C:\App\Img\a.png share 2 segments, which gives ..\Img\a.png.
                if (!parts1[i].ToLower().Equals(parts2[i].ToLower()))
                {
                    break;
                }

                ++maxBasePathLength;
            }

            // The root dirs are different
            
            if (maxBasePathLength == 0)
            {
                // With no common first segment, for example a different drive, the input is
                // returned unchanged.
                return absoluteFilePath;
            }

            string relativePath = string.Empty;

            // One ".." is added for each main-dir segment left over. When climbing is not allowed,
            // the absolute path is returned as soon as the first one is needed.
            for (int i = maxBasePathLength; i < parts1.Length; i++)
            {
                if (i > maxBasePathLength)
                {
                    relativePath += Path.DirectorySeparatorChar;
                }

                //can't go up

                if (!goUpMainDir) return absoluteFilePath;

                relativePath += "..";
            }

            if (relativePath.Length == 0)
            {
                // A file under mainDirPath gets a leading ".": main C:\App and file C:\App\a.txt
                // give .\a.txt.
                relativePath = ".";
            }

            for (int i = maxBasePathLength; i < parts2.Length; i++)
            {
                relativePath += Path.DirectorySeparatorChar;
                relativePath += parts2[i];
            }

            return relativePath;
        }        
	}
}
